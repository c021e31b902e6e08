// Stands in for the IDE frontend's message box model, bound by the UI host launcher: the frontend shows the box and answers the button chosen.
using JetBrains.Rd.Base;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Rider.Model.MessageBox
{
  public class MessageBoxModel : RdExtBase
  {
    public MessageBoxModel() => new ReflectionRdActivator(new ReflectionSerializers()).ReflectionInit(this);

    public RdCall<RdMessageBoxModel, RdMessageBoxResponse> MessageBox { get; }
  }

  public sealed record RdMessageBoxModel(string Message, string Caption, RdMessageBoxType Type, RdMessageBoxIconType Icon = RdMessageBoxIconType.None);

  public enum RdMessageBoxType
  {
    Ok,
    OkCancel,
    YesNo,
    YesNoCancel,
    YES_NO = YesNo
  }

  public enum RdMessageBoxIconType
  {
    None,
    Information,
    Warning,
    Error,
    Question,
    QUESTION = Question
  }

  public enum RdMessageBoxResponse
  {
    Ok,
    Cancel,
    Yes,
    No,
    YES = Yes
  }
}
