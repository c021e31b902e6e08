/*
 * Registers RiderAlertUser as a shell component and passes the injected message box model and
 * lifetime straight to the base class, which does all the work.
 */
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.Common.Util.ViewModel.ModalWindows;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.MessageBox;

namespace JetBrains.DotTrace.Ide.Rider.ShellComponents
{
  [ShellComponent(Instantiation.ContainerAsyncPrimaryThread)]
  public class RiderAlertUserComponent : RiderAlertUser
  {
    public RiderAlertUserComponent([NotNull] MessageBoxModel model, Lifetime lifetime) : base(model, lifetime)
    {
    }
  }
}
