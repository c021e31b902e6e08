// Stands in for the protocol framework's reflection marker [RdRpc]: an interface of reactive members that the proxy generator implements.
using System;

namespace JetBrains.Rd.Reflection
{
  [AttributeUsage(AttributeTargets.Interface)]
  public sealed class RdRpcAttribute : Attribute
  {
  }
}
