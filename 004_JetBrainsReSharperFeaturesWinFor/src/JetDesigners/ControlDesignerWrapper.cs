using System.ComponentModel.Design;
using System.Windows.Forms.Design;

namespace JetBrains.ReSharper.Features.WinForms.Designer.JetDesigners
{
  /// <summary>
  /// What the surface keeps in place of a ControlDesigner the framework created: a framework ControlDesigner of its own, so the
  /// framework's design code works with it as with any; callers outside the framework get the designer that was
  /// created (see ProxyIDesignerHost).
  /// </summary>
  public class ControlDesignerWrapper : System.Windows.Forms.Design.ControlDesigner
  {
    public ControlDesignerWrapper(ControlDesigner wrappedDesigner)
    {
      WrappedDesigner = wrappedDesigner;
    }

    public ControlDesigner WrappedDesigner { get; }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        WrappedDesigner.Dispose();
      base.Dispose(disposing);
    }
  }
}
