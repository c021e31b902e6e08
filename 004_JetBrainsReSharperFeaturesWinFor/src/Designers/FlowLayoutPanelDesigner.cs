using System.Windows.Forms.Design;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers
{
  /// <summary>
  /// Designs a FlowLayoutPanel as a parent of controls; the panel itself places them.
  /// </summary>
  internal class FlowLayoutPanelDesigner : ParentControlDesigner
  {
  }
}
