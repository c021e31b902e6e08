// Stands in for the annotations library's ImplicitUseKindFlags: how a marked member is used implicitly.
using System;

namespace JetBrains.Annotations
{
  [Flags]
  public enum ImplicitUseKindFlags
  {
    Access = 1,
    Assign = 2,
  }
}
