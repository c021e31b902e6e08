// Stands in for the platform's ids of the button that closed a dialog.
namespace JetBrains.Interop.WinApi
{
  public enum DialogBoxCommandId
  {
    OK = 1,
    Cancel = 2,
    Yes = 6,
    No = 7,
    Ok = OK
  }
}
