using System.Collections;
using System.ComponentModel.Design;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers
{
  /// <summary>
  /// Leaves InitializeNewComponent empty, so a newly dropped FolderBrowserDialog keeps its own defaults.
  /// </summary>
  internal class FolderBrowserDialogDesigner : ComponentDesigner
  {
    public override void InitializeNewComponent(IDictionary defaultValues)
    {
    }
  }
}
