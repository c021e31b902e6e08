// Stands in for the coverage engine's description of a declaration in source code: its type's full name and the member's name.

namespace JetBrains.dotCover.Workspace.Contract.SourceCodeMapping;

public sealed record SourceCodeInfo(string TypeName, string MemberName);
