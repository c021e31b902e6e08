using System;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Views.Controls.Presentation
{
  /// <summary>
  /// The designer's context menu: cut, copy, paste, delete and select all, run through the surface's menu command
  /// service.
  /// </summary>
  public class BaseContextMenuStrip : ContextMenuStrip
  {
    public BaseContextMenuStrip(IServiceProvider serviceProvider)
    {
      var commands = (IMenuCommandService)serviceProvider.GetService(typeof(IMenuCommandService));
      void Add(string text, CommandID command) => Items.Add(text, null, (_, _) => commands?.GlobalInvoke(command));
      Add("Cut", StandardCommands.Cut);
      Add("Copy", StandardCommands.Copy);
      Add("Paste", StandardCommands.Paste);
      Add("Delete", StandardCommands.Delete);
      Items.Add(new ToolStripSeparator());
      Add("Select All", StandardCommands.SelectAll);
    }
  }
}
