/*
 * Supplies designer options with no layout guides: the grid is hidden, grid snapping and snap
 * lines are off, and smart tags stay enabled.
 */
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms.Design;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Options
{
  internal class DesignerOptionServiceExt4NoGuides : DesignerOptionService
  {
    protected override void PopulateOptionCollection(DesignerOptionCollection options)
    {
      if (options.Parent != null)
        return;

      var designerOptions = new DesignerOptions
      {
        GridSize = new Size(8, 8),
        SnapToGrid = false,
        ShowGrid = false,
        UseSnapLines = false,
        UseSmartTags = true
      };

      var windowsForms = CreateOptionCollection(options, "WindowsFormsDesigner", null);
      CreateOptionCollection(windowsForms, "General", designerOptions);
    }
  }
}
