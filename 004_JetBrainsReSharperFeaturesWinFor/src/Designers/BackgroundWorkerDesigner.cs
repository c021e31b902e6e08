/*
 * Adjusts the property table the designer exposes for a BackgroundWorker component. After the base
 * filtering, it applies a fixed table of per-property attribute entries.
 */
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers.Attributes;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers
{
  internal class BackgroundWorkerDesigner : ComponentDesigner
  {
    protected override void PreFilterProperties(IDictionary properties)
    {
      base.PreFilterProperties(properties);

      // Runs after the base call, so these entries act on the table the base class has already
      // filtered.
      JetRuntimeAttributeHelper.AddAttributes<BackgroundWorker>(properties, ourDesignerAttributes);
    }

    private static readonly DesignerAttributesStorage ourDesignerAttributes = new DesignerAttributesStorage
    {
      {"WorkerReportsProgress", DesignerAttributesStorage.DefaultValue(false)},
      {"WorkerSupportsCancellation", DesignerAttributesStorage.DefaultValue(false)},

      {"IsBusy", DesignerAttributesStorage.Hidden},
      {"CancellationPending", DesignerAttributesStorage.Hidden},
    };
  }
}
