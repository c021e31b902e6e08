// Stands in for the worker's answer about its memory, in bytes.
namespace JetBrains.Roslyn.Host.Models;

public sealed record RdMemoryConsumptionInfo(long WorkingSet, long ManagedMemory, long PeakWorkingSet);
