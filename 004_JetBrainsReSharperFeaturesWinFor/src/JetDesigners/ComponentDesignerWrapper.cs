using System.ComponentModel.Design;
using System.Windows.Forms.Design;

namespace JetBrains.ReSharper.Features.WinForms.Designer.JetDesigners
{
  /// <summary>
  /// What the surface keeps in place of a ComponentDesigner the framework created: a framework ComponentDesigner of its own, so the
  /// framework's design code works with it as with any; callers outside the framework get the designer that was
  /// created (see ProxyIDesignerHost).
  /// </summary>
  public class ComponentDesignerWrapper : Microsoft.DotNet.DesignTools.Designers.ComponentDesigner
  {
    public ComponentDesignerWrapper(Microsoft.DotNet.DesignTools.Designers.ComponentDesigner wrappedDesigner)
    {
      WrappedDesigner = wrappedDesigner;
    }

    public Microsoft.DotNet.DesignTools.Designers.ComponentDesigner WrappedDesigner { get; }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        WrappedDesigner.Dispose();
      base.Dispose(disposing);
    }
  }
}
