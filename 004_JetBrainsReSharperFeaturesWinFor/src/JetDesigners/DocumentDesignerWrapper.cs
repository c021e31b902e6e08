using System.ComponentModel.Design;
using System.Windows.Forms.Design;

namespace JetBrains.ReSharper.Features.WinForms.Designer.JetDesigners
{
  /// <summary>
  /// What the surface keeps in place of a DocumentDesigner the framework created: a framework DocumentDesigner of its own, so the
  /// framework's design code works with it as with any; callers outside the framework get the designer that was
  /// created (see ProxyIDesignerHost).
  /// </summary>
  public class DocumentDesignerWrapper : System.Windows.Forms.Design.DocumentDesigner
  {
    public DocumentDesignerWrapper(DocumentDesigner wrappedDesigner)
    {
      WrappedDesigner = wrappedDesigner;
    }

    public DocumentDesigner WrappedDesigner { get; }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        WrappedDesigner.Dispose();
      base.Dispose(disposing);
    }
  }
}
