// Stands in for the protocol framework's reflection marker [RdModel]: a class whose reactive properties the activator creates and binds.
using System;

namespace JetBrains.Rd.Reflection
{
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class RdModelAttribute : Attribute
  {
  }
}
