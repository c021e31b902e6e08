/*
 * Copies dragged designer components by serializing them into a ComponentSerializationService
 * store and deserializing them again. GetCopySelection first widens the selection: each component
 * is followed by the components its designer lists as associated, gathered recursively. The copy
 * keeps only top-level results, meaning Controls with no Parent and ToolStripItems with no current
 * parent. Deserialized components of any other kind are dropped. The wait cursor is restored in a
 * finally block, even on failure.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Windows.Forms;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Utils
{
  public static class DragDropUtils
  {
    /// <summary>
    /// Creates a copy of the supplied object collection.
    /// </summary>
    /// <param name="objects">Objects to be copied.</param>
    /// <param name="serviceProvider">The serviceprovider to use for services.</param>
    /// <returns>A copy of the original or null if copy was not possible.</returns>
    public static ICollection CopyDragObjects(ICollection objects, IServiceProvider serviceProvider)
    {
      // Either input missing returns null before the cursor is touched.
      if (objects == null || serviceProvider == null)
      {
        return null;
      }
      var oldCursor = Cursor.Current;
      try
      {
        Cursor.Current = Cursors.WaitCursor;
        var serializationService = serviceProvider.GetService<ComponentSerializationService>();
        var host = serviceProvider.GetService<IDesignerHost>();
        // If the serialization service or designer host is missing, the try block is skipped and
        // the method falls through to return null.
        if (serializationService != null && host != null)
        {
          var store = serializationService.CreateStore();

          foreach (System.ComponentModel.IComponent component in GetCopySelection(objects, host))
          {
            serializationService.Serialize(store, component);
          }

          // The store is closed before deserializing, which finishes serialization.
          store.Close();

          var copy = serializationService.Deserialize(store);
          var copiedObjects = new ArrayList(objects.Count);

          // Copied children come back already attached to a copied parent and are skipped. For
          // example, dragging a Panel that holds a Button returns only the new Panel.
          foreach (System.ComponentModel.IComponent copiedObject in copy)
          {
            if (copiedObject is Control control)
            {
              if (control.Parent == null)
              {
                copiedObjects.Add(copiedObject);
              }
            }
            else if (copiedObject is ToolStripItem item)
            {
              if (item.GetCurrentParent() == null)
              {
                copiedObjects.Add(copiedObject);
              }
            }
          }

          return copiedObjects;
        }
      }
      finally
      {
        Cursor.Current = oldCursor;
      }

      return null;
    }

    /// <summary>
    /// The result is the original objects, each followed by its associated components, in
    /// depth-first order.
    /// </summary>
    private static ICollection GetCopySelection(ICollection objects, IDesignerHost host)
    {
      if (objects == null || host == null)
      {
        return null;
      }

      var result = new ArrayList();
      
      foreach (System.ComponentModel.IComponent component in objects)
      {
        result.Add(component);
        GetAssociatedComponents(component, host, result);
      }

      return result;
    }

    private static void GetAssociatedComponents(System.ComponentModel.IComponent component, IDesignerHost host, ArrayList list)
    {
      if (host == null)
      {
        return;
      }

      // Components without a ComponentDesigner have no associated components to add.
      if (!(host.GetDesigner(component) is ComponentDesigner designer))
      {
        return;
      }

      // Only sited associated components are copied, and each one's own associated components are
      // added right after it.
      foreach (var childComp in designer.AssociatedComponents.Cast<System.ComponentModel.IComponent>().Where(childComp => childComp.Site != null))
      {
        list.Add(childComp);
        GetAssociatedComponents(childComp, host, list);
      }
    }
  }
}
