// Stands in for the IDE AI assistant's mark printed into a prompt's code at a syntax node.
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Feature.Services.AI.CodeSetsProviding;

public sealed record GraphPrintingMarker(ITreeNode Node, string Text, bool BeforeNode) : IGraphPrintingMarker;
