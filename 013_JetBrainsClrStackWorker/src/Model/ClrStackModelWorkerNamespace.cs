namespace JetBrains.ClrStack.Model.Worker;

/// <summary>Holds the worker model namespace that StackTracesCollector imports without taking a type from it.</summary>
public static class ClrStackModelWorkerNamespace
{
}
