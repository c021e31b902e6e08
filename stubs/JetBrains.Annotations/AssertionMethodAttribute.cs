// Stands in for the code-annotation attribute AssertionMethodAttribute of the host's annotations library.
using System;

namespace JetBrains.Annotations
{
  [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
  public sealed class AssertionMethodAttribute : Attribute
  {
  }
}
