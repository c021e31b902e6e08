/*
 * Supplies the design-tools type routing with a fixed list that pairs designer type names with
 * designer classes from this assembly, so each listed name can be resolved to the local type
 * instead.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using Microsoft.DotNet.DesignTools.TypeRouting;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers
{
  [ExportTypeRoutingDefinitionProvider]
  internal class DesignerRoutingDefinitionProvider : TypeRoutingDefinitionProvider
  {
    /// <summary>
    /// Built once per provider instance, and GetDefinitions returns this same array on every call.
    /// The DataSet designer name goes to the plain ComponentDesigner. The WebBrowser designer name
    /// goes to EmptyDesigner, which adds nothing to ControlDesigner.
    /// </summary>
    private readonly TypeRoutingDefinition[] myDefinitions = new[]
    {
      RerouteDesigner<NotifyIconDesigner>("System.Windows.Forms.Design.NotifyIconDesigner"),
      RerouteDesigner<FlowLayoutPanelDesigner>("System.Windows.Forms.Design.FlowLayoutPanelDesigner"),
      RerouteDesigner<BackgroundWorkerDesigner>("System.Windows.Forms.Design.BackgroundWorkerDesigner"),
      RerouteDesigner<FileSystemWatcherDesigner>("System.Windows.Forms.Design.FileSystemWatcherDesigner"),
      RerouteDesigner<ProcessDesigner>("System.Diagnostics.Design.ProcessDesigner"),
      RerouteDesigner<FolderBrowserDialogDesigner>("System.Windows.Forms.Design.FolderBrowserDialogDesigner"),
      RerouteDesigner<SaveFileDialogDesigner>("System.Windows.Forms.Design.SaveFileDialogDesigner"),
      RerouteDesigner<PropertyGridDesigner>("System.Windows.Forms.Design.PropertyGridDesigner"),
      RerouteDesigner<TrackBarDesigner>("System.Windows.Forms.Design.TrackBarDesigner"),
      RerouteDesigner<ComponentDesigner>("Microsoft.VSDesigner.Data.VS.DataSetDesigner"),
      RerouteDesigner<EmptyDesigner>("System.Windows.Forms.Design.WebBrowserDesigner"),
    };

    public override IEnumerable<TypeRoutingDefinition> GetDefinitions() => myDefinitions;
  }
}
