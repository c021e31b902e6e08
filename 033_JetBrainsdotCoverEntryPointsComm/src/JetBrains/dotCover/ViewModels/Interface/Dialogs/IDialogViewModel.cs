// What a coverage dialog or window shows.
namespace JetBrains.dotCover.ViewModels.Interface.Dialogs
{
  public interface IDialogViewModel
  {
  }
}
