// Stands in for the protocol framework's RdExtReflectionBindableBase: a top-level extension whose reactive members the reflection activator creates.
using JetBrains.Rd.Base;

namespace JetBrains.Rd.Reflection
{
  public abstract class RdExtReflectionBindableBase : RdExtBase
  {
  }
}
