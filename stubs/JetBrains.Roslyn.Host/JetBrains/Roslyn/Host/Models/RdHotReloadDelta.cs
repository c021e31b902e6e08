// Stands in for the Roslyn worker's hot reload protocol model: a module's delta.
using System;
using System.Collections.Generic;

namespace JetBrains.Roslyn.Host.Models;

public sealed record RdHotReloadDelta(Guid ModuleId, byte[] MetadataDelta, byte[] IlDelta, byte[] PdbDelta, List<int> UpdatedTypes, List<string> RequiredCapabilities);
