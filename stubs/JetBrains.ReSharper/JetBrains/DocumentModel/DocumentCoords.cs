// Stands in for the IDE's place in a document by line and column, both from 0.
using JetBrains.Util.dataStructures.TypedIntrinsics;

namespace JetBrains.DocumentModel;

public readonly record struct DocumentCoords(Int32<DocLine> Line, Int32<DocColumn> Column);
