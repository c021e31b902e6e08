/*
 * Supplies designer options that show a grid of the given size without snapping controls to it.
 * Snap lines are off and smart tags stay on.
 */
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms.Design;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Options
{
  internal class DesignerOptionServiceExt4GridWithoutSnapping : DesignerOptionService
  {
    private readonly Size myGridSize;

    public DesignerOptionServiceExt4GridWithoutSnapping(Size gridSize)
    {
      myGridSize = gridSize;
    }
    protected override void PopulateOptionCollection(DesignerOptionCollection options)
    {
      // Only the root collection receives the options. Returning for child collections keeps the
      // tree from being nested inside itself.
      if (options.Parent != null)
        return;

      var designerOptions = new DesignerOptions();
      designerOptions.GridSize = myGridSize;
      designerOptions.SnapToGrid = false;
      designerOptions.ShowGrid = true;
      designerOptions.UseSnapLines = false;
      designerOptions.UseSmartTags = true;

      // The settings are placed under WindowsFormsDesigner then General.
      var windowsForms = CreateOptionCollection(options, "WindowsFormsDesigner", null);
      CreateOptionCollection(windowsForms, "General", designerOptions);
    }
  }
}
