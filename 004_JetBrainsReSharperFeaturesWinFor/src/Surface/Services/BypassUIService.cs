/*
 * Adapts the DesignTools IUIService interface to the WinForms IUIService obtained from the service
 * provider, forwarding every member unchanged.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Microsoft.DotNet.DesignTools.Services;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services
{
  public class BypassUIService : Microsoft.DotNet.DesignTools.Services.IUIService
  {
    private readonly Lazy<System.Windows.Forms.Design.IUIService> myUIService;

    public BypassUIService(IServiceProvider serviceProvider)
    {
      // Lazy defers resolving the WinForms service until the first member is used, so it need not
      // be registered when this adapter is constructed. After that first use the resolved instance
      // is cached and reused.
      myUIService = new Lazy<System.Windows.Forms.Design.IUIService>(() => (System.Windows.Forms.Design.IUIService)serviceProvider.GetService(typeof(System.Windows.Forms.Design.IUIService)));
    }
    public IDictionary Styles => myUIService.Value.Styles;

    public void ShowError(string message)
    {
      myUIService.Value.ShowError(message);
    }

    public void ShowError(Exception ex)
    {
      myUIService.Value.ShowError(ex);
    }

    public void ShowError(Exception ex, string message)
    {
      myUIService.Value.ShowError(ex, message);
    }

    public void ShowMessage(string message)
    {
      myUIService.Value.ShowMessage(message);
    }

    public void ShowMessage(string message, string caption)
    {
      myUIService.Value.ShowMessage(message, caption);
    }
  }
}
