/*
 * Registers copy, cut and paste commands with the design surface's menu command service and
 * carries them out with the host's serialization, selection and change services. Copy and cut
 * gather the selection and its associated components, put an array of their site names in front,
 * serialize the lot and keep it in a JetClipboard. Cut then destroys the components inside one
 * designer transaction while the parent designers' changing events are suspended. Paste
 * deserializes that data and adds each component through the nearest ancestor designer
 * implementing the reflected IOleDragClient interface, then repositions, re-tabs and selects the
 * results. Services are fetched from the provider lazily and cached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using JetBrains.Annotations;
using JetBrains.Reflection;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Utils;
using JetBrains.Util;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Commands
{
  public class JetDesignerCommands
  {
    /// <summary>
    /// The constructor registers the three handlers under these identifiers, so a caller reaches
    /// the commands through the menu command service by these IDs.
    /// </summary>
    public static readonly CommandID Copy  = new CommandID(Guid.Parse("00F2A562-6538-4672-A1E9-54B22A3D3150"), 1);
    public static readonly CommandID Paste = new CommandID(Guid.Parse("A57C66E9-76DA-431B-913A-C8EE122F2D18"), 2);
    public static readonly CommandID Cut   = new CommandID(Guid.Parse("F869871C-DCE7-4D4B-9207-B88EDC13D89D"), 3);

    /// <summary>
    /// Holds the serialized result of the last copy or cut; paste reads it, and paste is enabled
    /// only while it returns non-null data.
    /// </summary>
    [NotNull] private readonly JetClipboard      myClipboard = new JetClipboard();
    [NotNull] private readonly IServiceProvider  myServiceProvider;
    /// <summary>
    /// Resolved once in the constructor and null when that assembly is not loaded; paste then finds
    /// no parent designer, so no component is passed to AddComponent.
    /// </summary>
    [NotNull] private readonly Type              myIOleDragClientGetType;

    private ISelectionService mySelectionService;
    private IMenuCommandService myMenuCommandService;
    private IDesignerSerializationService myDesignerSerializationService;
    private IDesignerHost myDesignerHost;
    private ComponentTray myComponentTray;
    private IEventBindingService myIEventBindingService;
    private IComponentChangeService myIComponentChangeService;

    /// <summary>
    /// The commands are registered at once, so the provider must already supply an
    /// IMenuCommandService here, or AddCommand is called on null.
    /// </summary>
    public JetDesignerCommands(IServiceProvider serviceProvider)
    {
      myServiceProvider = serviceProvider;

      MenuCommandService.AddCommand(new JetMenuCommand(OnMenuCopy, MenuCopyEnabled, Copy));
      MenuCommandService.AddCommand(new JetMenuCommand(OnMenuPaste, MenuPasteEnabled, Paste));
      MenuCommandService.AddCommand(new JetMenuCommand(OnMenuCut, MenuCutEnabled, Cut));

      // Scans the loaded assemblies by simple name and reads the interface type by reflection;
      // paste uses it to test designer types.
      myIOleDragClientGetType = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "System.Windows.Forms.Design")?.GetType("System.Windows.Forms.Design.IOleDragClient");
    }

    /// <summary>
    /// Each property asks the provider only while its field is null, so a service the provider
    /// lacks is requested again on every access.
    /// </summary>
    private ISelectionService SelectionService => mySelectionService ?? (mySelectionService = myServiceProvider.GetService<ISelectionService>());
    private IMenuCommandService MenuCommandService => myMenuCommandService ?? (myMenuCommandService = myServiceProvider.GetService<IMenuCommandService>());
    private IDesignerSerializationService DesignerSerializationService => myDesignerSerializationService ?? (myDesignerSerializationService = myServiceProvider.GetService<IDesignerSerializationService>());
    private IDesignerHost DesignerHost => myDesignerHost ?? (myDesignerHost = myServiceProvider.GetService<IDesignerHost>());
    private ComponentTray ComponentTray => myComponentTray ?? (myComponentTray = myServiceProvider.GetService<ComponentTray>());
    private IEventBindingService EventBindingService => myIEventBindingService ?? (myIEventBindingService = myServiceProvider.GetService<IEventBindingService>());
    private IComponentChangeService ComponentChangeService => myIComponentChangeService ?? (myIComponentChangeService = myServiceProvider.GetService<IComponentChangeService>());

    /// <summary>
    /// Serializes the selection the same way copy does, deletes the components in one transaction,
    /// and then selects a common parent or the root component.
    /// </summary>
    private void OnMenuCut(object sender, EventArgs e)
    {
      if (SelectionService == null) return;

      Cursor saveCursor = Cursor.Current;
      try
      {
        Cursor.Current = Cursors.WaitCursor;
        var selectionToCopy = GetCopySelection();
        // Captured before the names array is prepended, so the transaction name counts only the
        // components; three components give "CommandCutTransaction3".
        int selectionCount = selectionToCopy.Count;
        selectionToCopy = PrependComponentNames(selectionToCopy);
        // Returns before anything is destroyed when serialization is unavailable.
        if (DesignerSerializationService == null) return;
        object serializedSelection = DesignerSerializationService.Serialize(selectionToCopy);
        myClipboard.SetData(serializedSelection);

        if (DesignerHost == null) return;
        Control parentControl = null;
        DesignerTransaction transaction = null;
        var parentControlDesigners = new List<ParentControlDesigner>();
        try
        {
          transaction = DesignerHost.CreateTransaction("CommandCutTransaction" + selectionCount);
          // The selection is emptied before its components are destroyed.
          SelectionService.SetSelectedComponents(Array.Empty<object>(), SelectionTypes.Replace);

          // The copied array still holds the names array at index 0; both loops skip it because it
          // is neither a Control nor an IComponent.
          object[] selectionToCut = new object[selectionToCopy.Count];
          selectionToCopy.CopyTo(selectionToCut, 0);
          // Suspend changing events for all controls relative to the current selection.
          foreach (object value in selectionToCut)
          {
            if (value == DesignerHost.RootComponent)
              continue;
            if (!(value is Control control))
              continue;
            Control ctlParent = control.Parent;
            if (ctlParent == null)
              continue;
            // A parent designer is suspended only once; the list records exactly which designers
            // the finally block must resume.
            if (!(DesignerHost.GetDesigner(ctlParent) is ParentControlDesigner designer) ||
                parentControlDesigners.Contains(designer))
              continue;
            designer.SuspendChangingEvents();
            parentControlDesigners.Add(designer);
            designer.ForceComponentChanging();
          }

          foreach (object value in selectionToCut)
          {
            if (value == DesignerHost.RootComponent)
              continue;
            if (!(value is IComponent comp))
              continue;
            // Tracks the control to select after the cut. The first control sets its parent P;
            // controls that have P as parent or lie inside P keep it. A control that is P or
            // contains P moves the choice up to that control's parent, and an unrelated control
            // clears it. A cleared value is not final: the next control restarts from its own
            // parent.
            if (value is Control control)
            {
              if (parentControl == null)
              {
                parentControl = control.Parent;
              }
              else if (control.Parent != parentControl && !parentControl.Contains(control))
              {
                if (control == parentControl || control.Contains(parentControl))
                    parentControl = control.Parent;
                  else
                    parentControl = null;
              }
            }

            // Associated components are announced as changing before their owner is destroyed, so
            // change-service listeners see them as well.
            if (ComponentChangeService != null)
            {
              var assocList = new List<IComponent>();
              GetAssociatedComponents(comp, DesignerHost, assocList);
              foreach (IComponent assocComp in assocList)
                ComponentChangeService.OnComponentChanging(assocComp, null);
            }

            DesignerHost.DestroyComponent(comp);
          }
        }
        finally
        {
          // Commits even when a destroy throws, and resumes the suspended parents only after the
          // commit.
          transaction?.Commit();

          foreach (ParentControlDesigner pcd in parentControlDesigners)
            pcd.ResumeChangingEvents();
        }

        if (parentControl != null)
        {
          SelectionService.SetSelectedComponents(new object[] {parentControl}, SelectionTypes.Replace);
        }
        else
        {
          // Falls back to the root component only when nothing is left selected.
          if (SelectionService.PrimarySelection == null)
            SelectionService.SetSelectedComponents(new object[] {DesignerHost.RootComponent}, SelectionTypes.Replace);
        }
      }
      finally
      {
        Cursor.Current = saveCursor;
      }
    }

    /// <summary>
    /// Cut is available under exactly the conditions that allow copy.
    /// </summary>
    private bool MenuCutEnabled()
    {
      return MenuCopyEnabled();
    }

    private void OnMenuCopy(object sender, EventArgs e)
    {
      if (SelectionService == null) return;
      Cursor saveCursor = Cursor.Current;

      try
      {
        Cursor.Current = Cursors.WaitCursor;

        if (DesignerSerializationService == null) return;
        var selectionToCopy = GetCopySelection();
        selectionToCopy = PrependComponentNames(selectionToCopy);
        object serializedSelection = DesignerSerializationService.Serialize(selectionToCopy);
        myClipboard.SetData(serializedSelection);
      }
      finally
      {
        Cursor.Current = saveCursor;
      }
    }

    /// <summary>
    /// True only when the host is not loading, the root component is not selected, and at least one
    /// selected component is sited in the host's container; selecting the form together with a
    /// button disables copy.
    /// </summary>
    private bool MenuCopyEnabled()
    {
      if (DesignerHost != null)
      {
        if (!DesignerHost.Loading && SelectionService != null)
        {
          ICollection selectedComponents = SelectionService.GetSelectedComponents();
          object rootComp = DesignerHost.RootComponent;
          if (!SelectionService.GetComponentSelected(rootComp))
          {
            foreach (object component in selectedComponents)
            {
              if (component is IComponent comp && comp.Site != null && comp.Site.Container == DesignerHost.Container)
                return true;
            }
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Deserializes the clipboard data inside a transaction, adds the components through the found
    /// parent designer, then fixes positions, tray placement, tab order and selection before
    /// committing.
    /// </summary>
    private void OnMenuPaste(object sender, EventArgs e)
    {
      Cursor saveCursor = Cursor.Current;
      var parentControlDesigners = new List<ParentControlDesigner>();

      try
      {
        Cursor.Current = Cursors.WaitCursor;
        ICollection existingObjects = null;
        IDesignerHost host = DesignerHost;
        if (host == null) return;

        object dataObj = myClipboard.GetData();
        if (dataObj == null)
          return;

        ICollection objects = null;
        bool errorReported = false;
        // The tray's control count is recorded before anything is added, so controls appended by
        // this paste can be picked out afterwards by index.
        int componentTrayControlCnt = ComponentTray?.Controls.Count ?? 0;
        // Disposing a DesignerTransaction that was never committed cancels it, so every exit that
        // skips Commit rolls the paste back.
        using (DesignerTransaction transaction = host.CreateTransaction("CommandPasteTransaction"))
        {
          objects = DesignerSerializationService.Deserialize(dataObj);
          if (objects != null && objects.Count > 0)
          {
            // Snapshot used later to test whether an associated component's owner was itself part
            // of the pasted data.
            object[] serialized = new object[objects.Count];
            objects.CopyTo(serialized, 0);

            var selectionObjects = new List<IComponent>();
            var newControls = new List<Control>();

            var names = (string[]) null;
            int nameIndex = 0;

            IDesigner parentDesigner = null;
            bool shouldRaiseComponentAdded = false;
            IComponent currentDesignerHost = host.RootComponent;

            // Starts at the designer of the primary selection, or of the root when nothing is
            // selected, and walks up ITreeDesigner parents until one implements the reflected
            // interface.
            ITreeDesigner des = host.GetDesigner(SelectionService?.PrimarySelection as IComponent ??
                                                 currentDesignerHost) as ITreeDesigner;
            while (!shouldRaiseComponentAdded && des != null)
            {
              // ReSharper disable once ConditionIsAlwaysTrueOrFalse
              if (myIOleDragClientGetType?.IsAssignableFrom(des.GetType()) ?? false) // We look to see if this designer is one that implements this interface.
              {
                parentDesigner = des;
                shouldRaiseComponentAdded = true; // if we find a designer like this we will raise componentadded events...
              }
              else
              {
                // Stops when a designer reports itself as its own parent.
                if (des == des.Parent) break; // Prevent a potential endless loop
                des = des.Parent as ITreeDesigner;
              }
            }

            foreach (object o in objects)
            {
              string origName = null;
              // ReSharper disable once SuspiciousTypeConversion.Global
              if (o is IComponent comp)
              {
                if (names != null && nameIndex < names.Length)
                {
                  origName = names[nameIndex++];
                }
              }
              else
              {
                // this is not a component... we could have gotten the names
                // array, or possibly some non-IComponent object during our
                // serialization, so just move on.
                if (names != null) continue;
                // ReSharper disable once SuspiciousTypeConversion.Global
                if (!(o is string[] n)) continue;

                names = n;
                nameIndex = 0;
                continue;
              }

              // Event properties holding a string handler name are cleared, so the pasted copy is
              // not bound to the source component's handlers.
              if (EventBindingService != null)
              {
                foreach (PropertyDescriptor eventProperty in EventBindingService.GetEventProperties(TypeDescriptor.GetEvents(comp)))
                {
                  if (eventProperty != null && !eventProperty.IsReadOnly && eventProperty.GetValue(comp) is string)
                    eventProperty.SetValue(comp, null);
                }
              }

              // Without a suitable parent designer nothing is added; the loop only clears event
              // bindings.
              if (shouldRaiseComponentAdded)
              {
                if (existingObjects != null)
                {
                  bool hasComponent = false;
                  foreach (object compObject in existingObjects)
                  {
                    if ((Component) compObject == o as Component)
                    {
                      hasComponent = true;
                      break;
                    }
                  }

                  if (hasComponent) continue;
                }

                var  designer    = host.GetDesigner(comp) as ComponentDesigner;
                if (designer != null)
                {
                  ICollection assocCollection = designer.AssociatedComponents;
                  // The parent designer's associated components decide whether this component is
                  // owned by its parent and must be left to it.
                  var assoc = ((ITreeDesigner) designer).Parent as ComponentDesigner;
                  var assocControl = assoc?.Component as Component;
                  var assocCollect = new List<IComponent>();
                  if (assocControl != null && assoc != null)
                  {
                    foreach (IComponent assocComp in assoc.AssociatedComponents)
                      assocCollect.Add(assocComp);
                  }

                  // Independent components are added through the parent designer; an associated
                  // component is only selected, and only when its owner was not among the pasted
                  // objects.
                  if (assocControl == null || !assocCollect.Contains(comp))
                  {
                    if (assocControl != null)
                    {
                      var pcd = host.GetDesigner(assocControl) as ParentControlDesigner;
                      if (pcd != null && !parentControlDesigners.Contains(pcd))
                      {
                        pcd.SuspendChangingEvents();
                        parentControlDesigners.Add(pcd);
                        pcd.ForceComponentChanging();
                      }
                    }

                    // Invoked by reflection with the original site name. A false result aborts the
                    // whole paste: the return skips Commit, so disposal cancels the transaction
                    // and the finally block resumes the parents.
                    var retVal = parentDesigner.InvokeDynamicMethodInfo("AddComponent", OnError.Throw, comp, origName, errorReported);
                    if (!(bool) retVal)
                    {
                      existingObjects         = assocCollection;
                      return;
                    }

                    // Collects the control that represents the component, for later positioning
                    // and tab ordering.
                    if (parentDesigner.InvokeDynamicMethodInfo("GetControlForComponent", OnError.Throw, comp) is Control newControl)
                      newControls.Add(newControl);

                    // Only design-time visible components and tool strip items end up in the new
                    // selection.
                    if (TypeDescriptor.GetAttributes(comp).Contains(DesignTimeVisibleAttribute.Yes) ||
                        comp is ToolStripItem)
                    {
                      selectionObjects.Add(comp);
                    }
                  }
                  else if (assocCollect.Contains(comp) && Array.IndexOf(serialized, assocControl) == -1)
                  {
                    selectionObjects.Add(comp);
                  }

                  // Text that matched the old name follows the new one: a button copied with Text
                  // "button1" and pasted as "button2" gets Text "button2", while Text "OK" is left
                  // alone.
                  if (comp is Control c && origName != null && origName.Equals(c.Text))
                  {
                    PropertyDescriptorCollection props = TypeDescriptor.GetProperties(comp);

                    PropertyDescriptor nameprop = props["Name"];
                    if (nameprop != null && nameprop.TryGetValue(comp, out string name) && name != origName)
                    {
                      PropertyDescriptor textprop = props["Text"];
                      if (textprop != null)
                      {
                        if (textprop.PropertyType == typeof(string))
                        {
                          textprop.SetValue(comp, name);
                        }
                      }
                    }
                  }
                }
              }
            }

            // Only controls with a ControlDesigner are repositioned as a group.
            var controlDesigners = new List<Control>();
            foreach (Control c in newControls)
            {
              if (host.GetDesigner(c) is ControlDesigner)
              {
                controlDesigners.Add(c);
              }
            }

            if (controlDesigners.Count > 0)
            {
              UpdatePastePositions(controlDesigners);
            }

            if (ComponentTray != null)
            {
              // New tray entries are those past the recorded count; with 2 before and 4 after,
              // indices 2 and 3 are passed on.
              int controlCnt = ComponentTray.Controls.Count;
              if (controlCnt - componentTrayControlCnt > 0)
              {
                var addedItems = new List<Control>();

                for (var i = 0; i < controlCnt - componentTrayControlCnt; i++)
                {
                  addedItems.Add(ComponentTray.Controls[componentTrayControlCnt + i]);
                }
                ComponentTray.UpdatePastePositions(addedItems);
              }
            }

            // Sorting by tab index re-tabs the new controls in their original relative order.
            newControls.Sort(TabIndexComparer.Instance);
            foreach (Control parent in newControls)
            {
              UpdatePasteTabIndex(parent, parent.Parent);
            }

            SelectionService?.SetSelectedComponents(selectionObjects.ToArray(), SelectionTypes.Replace);
            if (parentDesigner is ParentControlDesigner parentControlDesigner &&
                parentControlDesigner.GetAllowSetChildIndexOnDrop())
            {
              MenuCommandService?.FindCommand(StandardCommands.BringToFront)?.Invoke();
            }

            // Reached only on the success path; every other exit leaves the transaction to be
            // cancelled on disposal.
            transaction.Commit();
          }
        }
      }
      finally
      {
        Cursor.Current = saveCursor;
        // Runs on every exit, including the early return after a failed AddComponent.
        foreach (ParentControlDesigner pcd in parentControlDesigners)
          pcd.ResumeChangingEvents();
      }
    }

    /// <summary>
    /// Disabled when the primary selection has a ParentControlDesigner and is inherited read-only;
    /// otherwise enabled whenever the clipboard holds data.
    /// </summary>
    private bool MenuPasteEnabled()
    {
      if (SelectionService.PrimarySelection is IComponent primarySelection)
      {
        if (DesignerHost != null && DesignerHost.GetDesigner(primarySelection) is ParentControlDesigner &&
            ((InheritanceAttribute)TypeDescriptor.GetAttributes(primarySelection)[typeof(InheritanceAttribute)])
            .InheritanceLevel == InheritanceLevel.InheritedReadOnly)
        {
          return false;
        }
      }

      return myClipboard.GetData() != null;
    }

    /// <summary>
    /// Moves the control after all its siblings when any child, the control itself included, has
    /// the same TabIndex. With siblings at 0 and 1 and the pasted control at 1, childCount ends at
    /// 2 and the control gets TabIndex 2.
    /// </summary>
    private static void UpdatePasteTabIndex(Control componentControl, Control parentControl)
    {
      if (parentControl == null || componentControl == null) return;
      bool resetTabs = false;

      int newComponentIndex = componentControl.TabIndex;
      int childCount        = 0;
      foreach (int tabIndex in parentControl.Controls.Cast<Control>().Select(c => c.TabIndex))
      {
        if (childCount <= tabIndex)
          childCount = tabIndex + 1;

        if (tabIndex == newComponentIndex)
          resetTabs = true;
      }

      if (resetTabs)
        componentControl.TabIndex = childCount;
    }

    /// <summary>
    /// Moves the group of controls, keeping their relative layout, so that it is centered in the
    /// first control's parent, stepping by the grid size while the first control would exactly
    /// cover an existing child.
    /// </summary>
    private void UpdatePastePositions(List<Control> controls)
    {
      if (controls.Count == 0)
      {
        return;
      }
      // topRight collects the smallest X and Y of the group, and bottomLeft collects the largest
      // right and bottom edges.
      Control parent        = controls[0].Parent;
      Point   topRight      = controls[0].Location;
      var     bottomLeft    = topRight;

      foreach (Control control in controls)
      {
        Point point = control.Location;
        Size size = control.Size;
        if (topRight.X > point.X)
        {
          topRight.X = point.X;
        }
        if (topRight.Y > point.Y)
        {
          topRight.Y = point.Y;
        }
        if (bottomLeft.X < point.X + size.Width)
        {
          bottomLeft.X = point.X + size.Width;
        }
        if (bottomLeft.Y < point.Y + size.Height)
        {
          bottomLeft.Y = point.Y + size.Height;
        }
      }

      // Offset that brings the group's top-left corner to the origin; with no parent the group
      // simply ends up there.
      var topLeft = new Point(-topRight.X, -topRight.Y);
      if (parent != null)
      {
        bool intersects;
        bool reset = false;
        Size parentSize = parent.ClientSize;
        Size gridSize   = Size.Empty;
        // Centers the group in the parent: in a 400x300 client area, a group spanning
        // (10,20)-(110,70) gives alignedPos (150,125) and a final offset of (140,105).
        var  alignedPos = new Point(parentSize.Width / 2, parentSize.Height / 2);
        alignedPos.X -= (bottomLeft.X - topRight.X) / 2;
        alignedPos.Y -= (bottomLeft.Y - topRight.Y) / 2;
        do
        {
          intersects = false;
          foreach (Control child in parent.Controls)
          {
            var childRect = child.Bounds;
            if (controls.Contains(child))
            {
              // A pasted control is compared only when it fills the parent's client size, and then
              // at its origin-shifted bounds.
              if (!child.Size.Equals(parentSize))
              {
                continue;
              }
              childRect.Offset(topLeft);
            }

            Rectangle r = controls[0].Bounds;
            r.Offset(topLeft);
            r.Offset(alignedPos);
            // Only an exact match of bounds with the first control's proposed bounds counts as a
            // collision.
            if (r.Equals(childRect))
            {
              intersects = true;

              // The grid size is looked up once per call: the root component's GridSize property,
              // else 8x8.
              if (gridSize.IsEmpty)
              {
                IComponent rootComponent = DesignerHost?.RootComponent;
                if (rootComponent is Control)
                {
                  PropertyDescriptor prop = GetProperty(rootComponent, "GridSize");
                  if (prop != null)
                  {
                    gridSize = (Size) prop.GetValue(rootComponent);
                  }
                }

                if (gridSize.IsEmpty)
                {
                  gridSize.Width = 8;
                  gridSize.Height = 8;
                }
              }

              alignedPos += gridSize;

              int width;
              int height;
              if (controls.Count > 1)
              {
                var pointAdjusted = new Point(alignedPos.X + bottomLeft.X - topRight.X,
                                              alignedPos.Y + bottomLeft.Y - topRight.Y);
                width = pointAdjusted.X;
                height = pointAdjusted.Y;
              }
              else
              {
                var pointWithGridStep = new Point(alignedPos.X + gridSize.Width, alignedPos.Y + gridSize.Height);
                width = pointWithGridStep.X;
                height = pointWithGridStep.Y;
              }

              // If the stepped position still fits, the children are scanned again at that
              // position.
              if (width <= parentSize.Width && height <= parentSize.Height) break;
              alignedPos.X = 0; // realign at the (ok, close to it...) upper left
              alignedPos.Y = 0;
              if (reset)
              {
                intersects = false;
                break;
              }

              // The first overflow restarts the scan from (0,0); a second overflow ends the search
              // there.
              reset = true; // just want to make sure we can't get into an infinite loop
              break;
            }
          }
        } while (intersects);

        topLeft.Offset(alignedPos.X, alignedPos.Y); // adjust for positioning.
      }

      // Layout is suspended while every control moves and is resumed even if a move throws.
      parent?.SuspendLayout();
      try
      {
        foreach (Control control in controls)
        {
          var point = control.Location;
          point.Offset(topLeft.X, topLeft.Y);
          control.Location = point;
        }
      }
      finally
      {
        parent?.ResumeLayout();
      }
    }

    private static PropertyDescriptor GetProperty(object comp, string propName)
    {
      return TypeDescriptor.GetProperties(comp)[propName];
    }

    /// <summary>
    /// Returns a new collection: slot 0 is a string array with one site name per IComponent in
    /// order (null for an unsited one), followed by the original objects. [button, label] becomes
    /// [{"button1","label1"}, button, label].
    /// </summary>
    private static ICollection PrependComponentNames(ICollection objects)
    {
      var allObjects = new object[objects.Count + 1];
      int i = 1;

      var names = new List<string>(objects.Count);
      foreach (object o in objects)
      {
        // ReSharper disable once SuspiciousTypeConversion.Global
        if (o is IComponent comp)
        {
          string name = comp.Site?.Name;
          names.Add(name);
        }

        allObjects[i++] = o;
      }

      allObjects[0] = names.ToArray();
      return allObjects;
    }

    /// <summary>
    /// Sorts the selection by z-order when it contains any control, then follows each component
    /// with its associated components, depth first; [panel] whose designer associates a, which
    /// associates a1, gives [panel, a, a1]. Without a host, only the sorted selection is returned.
    /// </summary>
    private ICollection GetCopySelection()
    {
      ICollection selection = SelectionService.GetSelectedComponents();
      var        components = new IComponent[selection.Count];
      selection.CopyTo(components, 0);
      if (components.OfType<Control>().Any())
      {
        SortSelection(components, SortBy.ZOrder);
      }

      if (DesignerHost == null)
        return components;

      var nondefaultComps = new List<IComponent>();
      foreach (IComponent component in components)
      {
        nondefaultComps.Add(component);
        GetAssociatedComponents(component, DesignerHost, nondefaultComps);
      }

      return nondefaultComps;
    }

    private enum SortBy
    {
      Horizontal,
      Vertical,
      ZOrder
    }

    /// <summary>
    /// Picks the comparer for the requested order; a value outside the enum throws.
    /// </summary>
    private static void SortSelection(IComponent[] selectedObjects, SortBy nSortBy)
    {
      Array.Sort(
        selectedObjects, nSortBy switch
                         {
                           SortBy.Horizontal => new ComponentLeftCompare(),
                           SortBy.Vertical   => new ComponentTopCompare(),
                           SortBy.ZOrder     => new ControlZOrderCompare(),
                           _                 => throw new ArgumentOutOfRangeException(nameof(nSortBy), nSortBy, null)
                         });
    }

    /// <summary>
    /// Orders by the Location property, X first and then Y.
    /// </summary>
    private class ComponentLeftCompare : System.Collections.Generic.IComparer<System.ComponentModel.IComponent>
    {
      public int Compare(System.ComponentModel.IComponent p, System.ComponentModel.IComponent q)
      {
        var pPos = (System.Drawing.Point) GetProperty(p, "Location").GetValue(p);
        var qPos = (System.Drawing.Point) GetProperty(q, "Location").GetValue(q);
        if (pPos.X != qPos.X)
          return pPos.X - qPos.X;
        return pPos.Y - qPos.Y;
      }
    }


    /// <summary>
    /// Orders by the Location property, Y first and then X.
    /// </summary>
    private class ComponentTopCompare : System.Collections.Generic.IComparer<System.ComponentModel.IComponent>
    {
      public int Compare(System.ComponentModel.IComponent p, System.ComponentModel.IComponent q)
      {
        var pPos = (System.Drawing.Point) GetProperty(p, "Location").GetValue(p);
        var qPos = (System.Drawing.Point) GetProperty(q, "Location").GetValue(q);
        if (pPos.Y != qPos.Y)
          return pPos.Y - qPos.Y;
        return pPos.X - qPos.X;
      }
    }

    /// <summary>
    /// Siblings are ordered by their index in the parent's Controls collection; a null sorts first,
    /// and any other pair compares as 1.
    /// </summary>
    private class ControlZOrderCompare : System.Collections.Generic.IComparer<System.ComponentModel.IComponent>
    {
      public int Compare(System.ComponentModel.IComponent p, System.ComponentModel.IComponent q)
      {
        if (p == null)
          return -1;
        if (q == null)
          return 1;
        if (p == q)
          return 0;
        if (!(p is System.Windows.Forms.Control pc) || !(q is System.Windows.Forms.Control qc))
          return 1;
        if (pc.Parent != qc.Parent || pc.Parent == null)
          return 1;
        return pc.Parent.Controls.GetChildIndex(pc) - pc.Parent.Controls.GetChildIndex(qc);
      }
    }

    /// <summary>
    /// Orders controls by ascending TabIndex, with a null first; one shared instance is used.
    /// </summary>
    private class TabIndexComparer : System.Collections.Generic.IComparer<System.Windows.Forms.Control>
    {
      public static TabIndexComparer Instance { get; } = new TabIndexComparer();

      private TabIndexComparer()
      {
      }

      public int Compare(System.Windows.Forms.Control c1, System.Windows.Forms.Control c2)
      {
        if (c1 == c2)
          return 0;
        if (c1 == null)
          return -1;
        if (c2 == null)
          return 1;
        return c1.TabIndex - c2.TabIndex;
      }
    }

    /// <summary>
    /// Appends the sited associated components of each component and recurses into them; a
    /// component whose designer is not a ComponentDesigner adds nothing.
    /// </summary>
    private static void GetAssociatedComponents(IComponent component,
                                                IDesignerHost host, List<IComponent> list)
    {
      if (!(host.GetDesigner(component) is ComponentDesigner cd)) return;

      foreach (IComponent c in cd.AssociatedComponents.Cast<IComponent>().Where(c => c.Site != null))
      {
        list.Add(c);
        GetAssociatedComponents(c, host, list);
      }
    }
  }
}
