/*
 * Supplies Windows Forms designer options with a visible grid of the given size, snapping to that
 * grid, smart tags on and snap lines off. The options sit under WindowsFormsDesigner then General,
 * the path the Windows Forms designer reads them from.
 */
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms.Design;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Options
{
  internal class DesignerOptionServiceExt4Grid : DesignerOptionService
  {
    private readonly Size myGridSize;

    public DesignerOptionServiceExt4Grid(Size gridSize)
    {
      myGridSize = gridSize;
    }

    protected override void PopulateOptionCollection(DesignerOptionCollection options)
    {
      // Only the root collection, which has no Parent, receives the option tree. Child collections
      // reaching this method are left as they are.
      if (options.Parent != null)
        return;

      var designerOptions = new DesignerOptions
      {
        GridSize = myGridSize,
        SnapToGrid = true,
        ShowGrid = true,
        UseSnapLines = false,
        UseSmartTags = true
      };

      var windowsForms = CreateOptionCollection(options, "WindowsFormsDesigner", null);
      CreateOptionCollection(windowsForms, "General", designerOptions);
    }
  }
}
