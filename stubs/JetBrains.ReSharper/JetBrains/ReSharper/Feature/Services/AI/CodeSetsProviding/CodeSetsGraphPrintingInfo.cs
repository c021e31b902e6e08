// Stands in for the IDE AI assistant's options of printing code: the caret's file and offset and the marker printed there.
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Feature.Services.AI.CodeSetsProviding;

public sealed record CodeSetsGraphPrintingInfo(IFile? CaretFile, TreeOffset CaretOffset, string CaretMarker);
