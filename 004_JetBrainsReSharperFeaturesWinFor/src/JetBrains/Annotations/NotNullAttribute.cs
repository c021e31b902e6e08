using System;

namespace JetBrains.Annotations
{
  /*
  Indicates that the value of the marked element could never be null
  */
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate |
    AttributeTargets.Field)]
  internal sealed class NotNullAttribute : Attribute
  {
  }
}
