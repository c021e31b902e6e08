// Stands in for the IDE frontend's dialog protocol model, bound by the UI host launcher.
using JetBrains.Rd.Base;
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model.Dialog
{
  public class DialogModel : RdExtBase
  {
    public DialogModel() => new ReflectionRdActivator(new ReflectionSerializers()).ReflectionInit(this);
  }
}
