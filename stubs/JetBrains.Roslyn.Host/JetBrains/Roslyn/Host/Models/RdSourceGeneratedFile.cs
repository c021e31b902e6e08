// Stands in for the Roslyn worker's model: a file a source generator added, changed or removed, with its content.
using System;

namespace JetBrains.Roslyn.Host.Models;

public sealed record RdSourceGeneratedFile(RdSourceGeneratedFileKind Kind, Guid ProjectId, Guid DocumentId, string FileName, string Content, int CodePage);
