/*
 * Routes standard Copy, Paste and Cut commands to the Jet designer command IDs before invoking
 * them, and replaces the stock context menu with a new BaseContextMenuStrip shown at the requested
 * point.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Views.Controls.Presentation;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Commands;

public class JetMenuCommandService : MenuCommandService
{
  private readonly IServiceProvider myServiceProvider;

  public JetMenuCommandService(IServiceProvider serviceProvider) : base(serviceProvider)
  {
    myServiceProvider = serviceProvider;
  }

  public override bool GlobalInvoke(CommandID commandID)
  {
    if (Equals(commandID, StandardCommands.Copy))
      return base.GlobalInvoke(JetDesignerCommands.Copy);
    if (Equals(commandID, StandardCommands.Paste))
      return base.GlobalInvoke(JetDesignerCommands.Paste);
    if (Equals(commandID, StandardCommands.Cut))
      return base.GlobalInvoke(JetDesignerCommands.Cut);
    return base.GlobalInvoke(commandID);
  }

  public override void ShowContextMenu(CommandID menuID, int x, int y)
  {
    // The menu ID is ignored, so every context-menu request shows the same kind of strip, built
    // from the service provider.
    BaseContextMenuStrip contextMenuStrip = new(myServiceProvider);
    contextMenuStrip.Show(new Point(x, y));
  }
}
