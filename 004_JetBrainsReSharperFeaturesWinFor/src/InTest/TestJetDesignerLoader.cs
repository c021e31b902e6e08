/*
 * Designer loader for tests that forces a flush as soon as a reload has finished loading.
 */
using System.Collections;
using JetBrains.Collections.Viewable;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface;
using JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.InTest
{
  internal class TestJetDesignerLoader : JetDesignerLoader
  {
    public TestJetDesignerLoader(JetDesignSurface surface, ISignal<DesignerStructureUpdate> designerUpdate)
      : base(surface, designerUpdate)
    {
    }

    protected override void OnEndLoad(bool successful, ICollection errors)
    {
      // Captured before the base call, since Reloading may no longer hold after the base
      // end-of-load handling runs.
      bool reloading = Reloading;
      base.OnEndLoad(successful, errors);
      if (reloading)
      {
        ForceFlush();
      }
    }
  }
}
