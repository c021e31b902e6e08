/*
 * Builds a designer surface in two steps: BuildSurface first runs the InitializeSurface hook, then
 * passes a non-null compile unit to DisplayControl. The base class leaves every step empty, so
 * subclasses override these hooks to do the real work.
 */
using System.CodeDom;
using System.ComponentModel.Design;
using System.Windows.Forms;
using JetBrains.Annotations;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Views.Controls
{
  public class DesignerUserControl : UserControl
  {
    public void BuildSurface([CanBeNull] CodeCompileUnit designerCompileUnit)
    {
      InitializeSurface();
      if (designerCompileUnit != null)
      {
        DisplayControl(designerCompileUnit);
      }
    }

    protected virtual void InitializeSurface()
    {
    }

    public virtual void DisplayControl([NotNull] CodeCompileUnit designerCompileUnit)
    {
    }

    public virtual void DisplayControl([NotNull] System.Type rootComponentType)
    {
    }
  }
}
