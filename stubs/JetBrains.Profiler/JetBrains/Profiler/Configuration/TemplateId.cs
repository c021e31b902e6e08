// Stands in for the profiler engine's identity of a configuration template.
using System;

namespace JetBrains.Profiler.Configuration;

public readonly record struct TemplateId(Guid Id);
