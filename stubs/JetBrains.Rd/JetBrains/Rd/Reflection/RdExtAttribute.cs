// Stands in for the protocol framework's reflection marker [RdExt]: a top-level model extension built by reflection.
using System;

namespace JetBrains.Rd.Reflection
{
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class RdExtAttribute : Attribute
  {
  }
}
