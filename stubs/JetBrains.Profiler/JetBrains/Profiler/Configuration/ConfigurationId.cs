// Stands in for the profiler engine's identity of a saved configuration.
using System;

namespace JetBrains.Profiler.Configuration;

public readonly record struct ConfigurationId(Guid Id);
