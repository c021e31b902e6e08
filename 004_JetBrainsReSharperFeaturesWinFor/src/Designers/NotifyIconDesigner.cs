using System.Collections;
using System.ComponentModel.Design;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers
{
  /// <summary>
  /// Leaves InitializeNewComponent empty, so a newly dropped NotifyIcon keeps its own defaults.
  /// </summary>
  internal class NotifyIconDesigner : ComponentDesigner
  {
    public override void InitializeNewComponent(IDictionary defaultValues)
    {
    }
  }
}
