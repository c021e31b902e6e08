// Stands in for the platform's stamp of a document's or file's modification.

namespace JetBrains.Application.Changes;

public readonly record struct ModificationStamp(long Value);
