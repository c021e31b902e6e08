// Stands in for the annotations library's ImplicitUseTargetFlags: what an implicit-use mark covers.
using System;

namespace JetBrains.Annotations
{
  [Flags]
  public enum ImplicitUseTargetFlags
  {
    Itself = 1,
    WithMembers = 2,
  }
}
