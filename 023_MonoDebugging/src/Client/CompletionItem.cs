using System;

namespace Mono.Debugging.Client
{
  /// <summary>
  /// One entry of an expression completion list.
  /// </summary>
  [Serializable]
  public class CompletionItem
  {
  }
}
