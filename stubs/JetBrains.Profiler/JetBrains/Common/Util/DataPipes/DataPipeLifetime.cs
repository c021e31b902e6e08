// Stands in for the profiler libraries' lifetime of a snapshot's data pipes.
using JetBrains.Lifetimes;

namespace JetBrains.Common.Util.DataPipes;

public sealed record DataPipeLifetime(Lifetime Lifetime);
