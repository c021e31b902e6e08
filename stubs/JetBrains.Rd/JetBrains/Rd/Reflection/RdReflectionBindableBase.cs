// Stands in for the protocol framework's RdReflectionBindableBase: a model whose reactive members the reflection activator creates.
using JetBrains.Rd.Base;

namespace JetBrains.Rd.Reflection
{
  public abstract class RdReflectionBindableBase : RdBindableBase
  {
  }
}
