// Stands in for the code-annotation attribute UnclearPredicateAttribute of the host's annotations library.
using System;

namespace JetBrains.Annotations
{
  [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
  public sealed class UnclearPredicateAttribute : Attribute
  {
  }
}
