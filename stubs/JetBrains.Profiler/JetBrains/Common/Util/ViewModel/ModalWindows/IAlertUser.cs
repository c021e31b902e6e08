// Stands in for the profiler libraries' service that asks the user with a message box.
using System;
using JetBrains.Interop.WinApi;

namespace JetBrains.Common.Util.ViewModel.ModalWindows
{
  public interface IAlertUser
  {
    DialogBoxCommandId Alert(string message, MessageBoxFlags flags);

    void AlertAsync(string message, MbButton buttons, MbIcon icon, Action<DialogBoxCommandId>? resultCallback = null);
  }
}
