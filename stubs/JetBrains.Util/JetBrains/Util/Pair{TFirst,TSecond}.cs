// Stands in for the utility library's pair of two values, equal when both values are.

namespace JetBrains.Util;

public readonly record struct Pair<TFirst, TSecond>(TFirst First, TSecond Second);
