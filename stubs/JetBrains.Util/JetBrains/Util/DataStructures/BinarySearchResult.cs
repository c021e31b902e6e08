// Stands in for the platform's result of a binary search: where the target is, or its neighbours.

namespace JetBrains.Util.DataStructures;

public readonly record struct BinarySearchResult<T>(int NearestIndexNotAboveTargetOrMinus1, int NearestIndexNotBelowTargetOrCount);
