// Stands in for the IDE frontend's messagebox protocol model, bound by the UI host launcher.
using JetBrains.Rd.Base;
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model.MessageBox
{
  public class MessageBoxModel : RdExtBase
  {
    public MessageBoxModel() => new ReflectionRdActivator(new ReflectionSerializers()).ReflectionInit(this);
  }
}
