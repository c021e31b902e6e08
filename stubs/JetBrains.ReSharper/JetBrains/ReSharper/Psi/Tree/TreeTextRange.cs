// Stands in for the IDE's range of offsets in the text of a syntax tree, end excluded.

namespace JetBrains.ReSharper.Psi.Tree;

public readonly record struct TreeTextRange(TreeOffset StartOffset, TreeOffset EndOffset);
