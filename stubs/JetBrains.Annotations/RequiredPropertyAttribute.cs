// Stands in for the code-annotation attribute RequiredPropertyAttribute of the host's annotations library: the parameter is needed only when the named option has the given value.
using System;

namespace JetBrains.Annotations
{
  [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
  public sealed class RequiredPropertyAttribute : Attribute
  {
    public RequiredPropertyAttribute(string name, string value)
    {
      Name = name;
      Value = value;
    }

    public string Name { get; }

    public string Value { get; }
  }
}
