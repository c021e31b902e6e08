namespace Mono.Debugging.Win32.CorMethodCalls;

/// <summary>Marks a call to a debuggee method with known function, generic arguments and argument values.</summary>
public interface IInterpretableCall {
}
