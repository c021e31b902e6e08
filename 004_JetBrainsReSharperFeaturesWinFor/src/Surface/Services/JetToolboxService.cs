/*
 * Backs the designer's toolbox interface with a single selected item and no item lists.
 * SetSelectedItem resolves a type name through the surface manager's JetTypeResolutionService and
 * wraps the result in a ToolboxItem. The getters hand that item back for any host, and
 * SelectedToolboxItemUsed clears it. Serialization goes through a DataObject, so IsToolboxItem and
 * IsSupported hold only for data objects carrying a ToolboxItem. Adding, removing, creators and
 * refresh do nothing, and every item query returns the same empty collection.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Loading;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services
{
  /// <summary>
  /// The toolbox as the designer sees it: the IDE keeps the toolbox, and sends the type name of the item chosen
  /// there; the next click on the surface places it, and the item is used up. Items added here are only listed.
  /// </summary>
  public class JetToolboxService : IToolboxService
  {
    private readonly IServiceProvider myServiceProvider;
    /// <summary>
    /// One empty collection, shared by all GetToolboxItems overloads.
    /// </summary>
    private readonly ToolboxItemCollection myNoItems = new(new ToolboxItem[0]);
    private ToolboxItem? mySelectedItem;

    public JetToolboxService(DesignSurfaceManager surfaceManager)
    {
      // The surface manager serves as the service provider, so type lookup uses whatever
      // JetTypeResolutionService it offers.
      myServiceProvider = surfaceManager;
    }

    /// <summary>Selects the toolbox item of the type with this name; null or an unknown type clears the selection.</summary>
    public void SetSelectedItem(string? typeName)
    {
      // A provider without the resolution service also yields no type, which clears the selection.
      var type = typeName == null ? null : (myServiceProvider.GetService(typeof(JetTypeResolutionService)) as JetTypeResolutionService)?.GetType(typeName, false);
      // Each call builds a new ToolboxItem, replacing any earlier selection.
      mySelectedItem = type == null ? null : new ToolboxItem(type);
    }

    public ToolboxItem? GetSelectedToolboxItem() => mySelectedItem;

    /// <summary>
    /// The host is ignored, so one selection serves every surface.
    /// </summary>
    public ToolboxItem? GetSelectedToolboxItem(IDesignerHost host) => mySelectedItem;

    public void SetSelectedToolboxItem(ToolboxItem toolboxItem) => mySelectedItem = toolboxItem;

    /// <summary>
    /// Once cleared, the next click on the surface places nothing until a new type name arrives.
    /// </summary>
    public void SelectedToolboxItemUsed() => mySelectedItem = null;

    /// <summary>
    /// Returning false leaves cursor handling to the caller.
    /// </summary>
    public bool SetCursor() => false;

    /// <summary>
    /// A new empty collection on every read, because there are no categories.
    /// </summary>
    public CategoryNameCollection CategoryNames => new(new string[0]);

    /// <summary>
    /// Stored only; nothing here reads it.
    /// </summary>
    public string SelectedCategory { get; set; } = string.Empty;

    public ToolboxItemCollection GetToolboxItems() => myNoItems;

    public ToolboxItemCollection GetToolboxItems(IDesignerHost host) => myNoItems;

    public ToolboxItemCollection GetToolboxItems(string category) => myNoItems;

    public ToolboxItemCollection GetToolboxItems(string category, IDesignerHost host) => myNoItems;

    /// <summary>
    /// Filters and host are ignored: an object is supported exactly when it deserializes to a
    /// toolbox item.
    /// </summary>
    public bool IsSupported(object serializedObject, IDesignerHost host) => IsToolboxItem(serializedObject);

    public bool IsSupported(object serializedObject, ICollection filterAttributes) => IsToolboxItem(serializedObject);

    public bool IsToolboxItem(object serializedObject) => DeserializeToolboxItem(serializedObject) != null;

    public bool IsToolboxItem(object serializedObject, IDesignerHost host) => IsToolboxItem(serializedObject);

    /// <summary>
    /// Wraps the item in a DataObject that DeserializeToolboxItem reads back.
    /// </summary>
    public object SerializeToolboxItem(ToolboxItem toolboxItem) => new DataObject(toolboxItem);

    /// <summary>
    /// Anything that is not an IDataObject, or carries no ToolboxItem, gives null.
    /// </summary>
    public ToolboxItem? DeserializeToolboxItem(object serializedObject) => (serializedObject as IDataObject)?.GetData(typeof(ToolboxItem)) as ToolboxItem;

    public ToolboxItem? DeserializeToolboxItem(object serializedObject, IDesignerHost host) => DeserializeToolboxItem(serializedObject);

    /// <summary>
    /// Creators are not kept, so custom data formats never produce items.
    /// </summary>
    public void AddCreator(ToolboxItemCreatorCallback creator, string format)
    {
    }

    public void AddCreator(ToolboxItemCreatorCallback creator, string format, IDesignerHost host)
    {
    }

    public void RemoveCreator(string format)
    {
    }

    public void RemoveCreator(string format, IDesignerHost host)
    {
    }

    public void AddLinkedToolboxItem(ToolboxItem toolboxItem, IDesignerHost host)
    {
    }

    public void AddLinkedToolboxItem(ToolboxItem toolboxItem, string category, IDesignerHost host)
    {
    }

    /// <summary>
    /// Added items are dropped, and GetToolboxItems stays empty.
    /// </summary>
    public void AddToolboxItem(ToolboxItem toolboxItem)
    {
    }

    public void AddToolboxItem(ToolboxItem toolboxItem, string category)
    {
    }

    public void RemoveToolboxItem(ToolboxItem toolboxItem)
    {
    }

    public void RemoveToolboxItem(ToolboxItem toolboxItem, string category)
    {
    }

    /// <summary>
    /// There is nothing to refresh, since no item lists are held.
    /// </summary>
    public void Refresh()
    {
    }
  }
}
