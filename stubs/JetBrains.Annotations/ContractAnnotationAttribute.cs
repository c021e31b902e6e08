// Stands in for the code-annotation attribute ContractAnnotationAttribute of the host's annotations library.
using System;

namespace JetBrains.Annotations
{
  [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
  public sealed class ContractAnnotationAttribute : Attribute
  {
    public ContractAnnotationAttribute(string contract) { Contract = contract; }

    public string Contract { get; }
  }
}
