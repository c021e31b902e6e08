// Stands in for the code-annotation attribute ThreadSafeAttribute of the host's annotations library.
using System;

namespace JetBrains.Annotations
{
  [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
  public sealed class ThreadSafeAttribute : Attribute
  {
  }
}
