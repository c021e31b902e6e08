// Stands in for the platform's context of a path given by the user (local machine or remote).

namespace JetBrains.Util;

public enum InteractionContext
{
  Local,
  SolutionContext
}
