// Stands in for the designer SDK's behavior service: hands the SDK's callers the Framework's behavior service of the surface, looked up when asked.
using System;

namespace Microsoft.DotNet.DesignTools.Designers.Behaviors
{
  public class BehaviorService
  {
    private readonly Func<System.Windows.Forms.Design.Behavior.BehaviorService?> myInner;

    public BehaviorService(Func<System.Windows.Forms.Design.Behavior.BehaviorService?> inner)
    {
      myInner = inner;
    }

    public System.Windows.Forms.Design.Behavior.BehaviorService? Inner => myInner();
  }
}
