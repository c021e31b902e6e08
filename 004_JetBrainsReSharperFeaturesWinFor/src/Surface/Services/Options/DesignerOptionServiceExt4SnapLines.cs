/*
 * Supplies designer options that align controls with snap lines and keep smart tags on. Grid
 * settings keep their DesignerOptions defaults.
 */
using System.ComponentModel.Design;
using System.Windows.Forms.Design;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Options
{
  internal class DesignerOptionServiceExt4SnapLines : DesignerOptionService
  {
    protected override void PopulateOptionCollection(DesignerOptionCollection options)
    {
      // Only the root collection gets the WindowsFormsDesigner/General tree.
      if (options.Parent != null)
        return;

      var designerOptions = new DesignerOptions()
      {
        UseSnapLines = true,
        UseSmartTags = true
      };

      var windowsForms = CreateOptionCollection(options, "WindowsFormsDesigner", null);
      CreateOptionCollection(windowsForms, "General", designerOptions);
    }
  }
}
