// Stands in for the IDE's code model's facts about one declaration in a document: its name, the range of its name, whether it is an accessor, and where it sits in code.
using JetBrains.dotCover.Workspace.Contract.SourceCodeMapping;
using JetBrains.Util;

namespace JetBrains.dotCover.EntryPoints.Legacy.PsiBasedSourceCodeInfo.Model.Interface;

public sealed record PsiDeclarationInfo(string DeclaredElementName, TextRange? NameRange, bool IsAccessor, SourceCodeInfo SourceCodeInfo);
