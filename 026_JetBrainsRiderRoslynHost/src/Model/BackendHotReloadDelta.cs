/*
 * A module's delta: metadata, IL and PDB bytes, updated types and required capabilities.
 */
using System;
using System.Collections.Generic;

namespace JetBrains.Rider.Model;

public sealed record BackendHotReloadDelta(Guid ModuleId, byte[] MetadataDelta, byte[] IlDelta, byte[] PdbDelta, List<int> UpdatedTypes, List<string> RequiredCapabilities);
