// Stands in for the designer SDK's UI service contract.
using System;
using System.Collections;

namespace Microsoft.DotNet.DesignTools.Services
{
  public interface IUIService
  {
    IDictionary Styles { get; }

    void ShowError(string message);

    void ShowError(Exception ex);

    void ShowError(Exception ex, string message);

    void ShowMessage(string message);

    void ShowMessage(string message, string caption);
  }
}
