/*
 * Adjusts how a FileSystemWatcher appears in the designer. PreFilterProperties first lets the base
 * class filter, then passes the name SynchronizingObject to a shadow-property helper along with
 * this designer type, matching the private property below. Last, it applies a fixed table of
 * attribute entries. Reading SynchronizingObject fills an unset value from the designer host's
 * root component when that root implements ISynchronizeInvoke, so a get can change the watcher as
 * a side effect.
 */
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Windows.Forms.Design;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers.Attributes;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers
{
  internal class FileSystemWatcherDesigner : ComponentDesigner
  {
    protected override void PreFilterProperties(IDictionary properties)
    {
      base.PreFilterProperties(properties);

      JetRuntimeAttributeHelper.CreateShadowProperties<FileSystemWatcherDesigner>(properties,
        new[]{"SynchronizingObject"});

      JetRuntimeAttributeHelper.AddAttributes<FileSystemWatcher>(properties, ourDesignerAttributes);
    }

    private ISynchronizeInvoke SynchronizingObject
    {
      get
      {
        var f = (FileSystemWatcher)Component;
        // Only an unset value is replaced; a value already set is returned unchanged. If the host
        // service is missing, or its root does not implement ISynchronizeInvoke, the result stays
        // null.
        if (f.SynchronizingObject == null)
        {
          var rootComponent = GetService(typeof(IDesignerHost)) is IDesignerHost host ? host.RootComponent : null;

          // only a form, or maybe a control, can be synchronizing object, in JetDesigner root can be a component or user control.
          if (rootComponent is ISynchronizeInvoke invoke)
            f.SynchronizingObject = invoke;
        }

        return f.SynchronizingObject;
      }
      set => ((FileSystemWatcher)Component).SynchronizingObject = value;
    }


    private static readonly DesignerAttributesStorage ourDesignerAttributes = new DesignerAttributesStorage
    {
      {"EnableRaisingEvents", DesignerAttributesStorage.DefaultValue(false)},
      {"Filter", DesignerAttributesStorage.DefaultValue("*")},
      {"IncludeSubdirectories", DesignerAttributesStorage.DefaultValue(false)},
      {"NotifyFilter", DesignerAttributesStorage.DefaultValue(NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.DirectoryName) },
      {"Path", DesignerAttributesStorage.DefaultValue(string.Empty)},

      {"InternalBufferSize", DesignerAttributesStorage.Hidden},
      {"Filters", DesignerAttributesStorage.Hidden},
    };
  }
}
