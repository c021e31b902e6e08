// Stands in for the IDE debugger model's base of the extra data a plug-in attaches to a debugged object's properties.
using JetBrains.Rd.Base;

namespace JetBrains.Rider.Model.DebuggerWorker
{
  public abstract class AdditionalObjectPropertiesData : RdBindableBase
  {
  }
}
