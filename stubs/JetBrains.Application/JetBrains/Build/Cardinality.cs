// Stands in for the host build script's count of an artifact in one build.

namespace JetBrains.Build;

public enum Cardinality
{
  ExactlyOne,
  Multiple,
}
