// How a coverage dialog was closed.
namespace JetBrains.dotCover.ViewModels.Interface.Dialogs
{
  public enum DotCoverDialogResult
  {
    Positive,
    Negative,
    Cancel
  }
}
