// Stands in for the IDE's analyzer reference of a project: the analyzer assembly's path.
using JetBrains.Util;

namespace JetBrains.ProjectModel;

public sealed record ProjectAnalyzerReference(VirtualFileSystemPath Location);
