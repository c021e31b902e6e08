// Stands in for an event the worker reports, with its details.
using JetBrains.Roslyn.Common.Models;

namespace JetBrains.Roslyn.Host.Models;

public sealed record RdRoslynEventBackend(RoslynEvent Event, string Details);
