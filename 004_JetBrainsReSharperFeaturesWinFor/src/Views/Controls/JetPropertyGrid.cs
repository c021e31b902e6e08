using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using JetBrains.Interop.WinApi;
using JetBrains.Reflection;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Views.Controls
{
  public class JetPropertyGrid : PropertyGrid
  {
    public IServiceProvider RootServiceProvider { get; set; }
    private bool myShouldShowDropDown;

    public JetPropertyGrid()
    {
      // According to Microsoft's recommendations to OWASP.Top.10.A1 (https://github.com/microsoft/winforms-designer/blob/d726eb8420ff26df27a426821d8fd33f72b863a3/src/System.Windows.Forms.Design/DefaultBannedTypes.cs#L23-L29)
      // we're trying to retain our own version of the Managed Designer - EventsTab. We need to do it because the original version of
      // EventsTab uses Activator.CreateInstance two times, first one triggers a Security Alert, the second one allows us to make an
      // instance to the banned type. However, default behavior of PropertyGrid.SelectedTabChanged requires serviceProvider is supposed
      // to the second argument to Activator.CreateInstance method. Therefore, instead of adding it manually, we implement the class and 
      // passing it to the base constructor
      PropertyTabs.AddTabType(typeof(System.Windows.Forms.Design.EventsTab));
    }

    protected override void WndProc(ref Message m)
    {
      long WM_LBUTTONDOWN = 0x0201;

      // Reacts only when a child window reports a left button press, so the drop-down logic runs
      // on clicks inside the grid and not on other mouse traffic.
      if (m.Msg == (int)WindowsMessages.WM_PARENTNOTIFY && (int)m.WParam == WM_LBUTTONDOWN)
      {
        // Runs before the flag is read, because the MouseEnter and MouseLeave handlers attached
        // here are what set it.
        PrepareCorrectDropDownBehavior();

        // we are trying to show the a tinty window with buttons available to set specific value of a property inplace
        var gridView = (Control)ReflectionExtensions.GetDynamicField(this, "_gridView");
        // True only while the pointer is over a visible drop-down or dialog button, so clicks
        // elsewhere in the grid open nothing.
        if (myShouldShowDropDown)
          ShowDropdownIfNeeded(gridView);
      }

      base.WndProc(ref m);
    }

    /// <summary>
    /// The grid's own services win; the root provider only fills gaps, and a null
    /// RootServiceProvider yields null.
    /// </summary>
    protected override object GetService(Type service) => base.GetService(service) ?? RootServiceProvider?.GetService(service);

    protected override System.Windows.Forms.Design.PropertyTab CreatePropertyTab(Type tabType)
    {
      // Supplies RootServiceProvider to the events tab directly rather than leaving construction
      // to the base class.
      if (tabType == typeof(System.Windows.Forms.Design.EventsTab))
        return new System.Windows.Forms.Design.EventsTab(RootServiceProvider);

      if (tabType == typeof(System.Windows.Forms.PropertyGridInternal.PropertiesTab))
      {
        return new System.Windows.Forms.PropertyGridInternal.PropertiesTab();
      }

      return base.CreatePropertyTab(tabType);
    }

    /// <summary> This method "register" events that are responsible for the
    /// correct dropdown behavior with some Property Editors.
    /// </summary>
    private void PrepareCorrectDropDownBehavior()
    {
      // According to real implementation of PropertyGrid from `System.Windows.Forms`
      // it registers events for some fields. Therefore we should access and modify these events.
      var gridView = ReflectionExtensions.GetDynamicField(this, "_gridView");

      if (gridView.GetDynamicField("_dropDownButton") is Button { Visible: true } dropDownButton)
      {
        dropDownButton.MouseEnter += (sender, args) => myShouldShowDropDown = true;
        dropDownButton.MouseLeave += (sender, args) => myShouldShowDropDown = false;
      }

      if (gridView.GetDynamicField("_dialogButton") is Button { Visible: true } dialogButton)
      {
        dialogButton.MouseEnter += (sender, args) => myShouldShowDropDown = true;
        dialogButton.MouseLeave += (sender, args) => myShouldShowDropDown = false;
      }
    }

    private void ShowDropdownIfNeeded(Control target)
    {
      // It is some singleton field, that controls if
      // it is necessary to show a window under the click
      var foundWindowHolder = target.GetDynamicField<Form>("_dropDownHolder");
      // A null holder, meaning no drop-down has been created yet, counts as closed.
      var isWindowOpened = foundWindowHolder is { Visible: true };

      // Posting F4 while the drop-down is already open would act on it again, so an open holder
      // ends here.
      if (isWindowOpened)
        return;

      // Activate the host window as if it was clicked (WA_CLICKACTIVE)
      User32Dll.Helpers.PostMessage(Parent.Parent.Parent.Handle, WindowsMessages.WM_ACTIVATE, new IntPtr(2), IntPtr.Zero);

      // Send F4 (“Click Here to See Choices”) key to open the editor
      User32Dll.Helpers.PostMessage(target.Handle, WindowsMessages.WM_KEYDOWN, DesignerNativeCalls.VK_F4, IntPtr.Zero);
    }

    public void SetSelectedObject(ISelectionService service)
    {
      if (!IsSelectionChangeAvailable())
        SelectedObject = service.PrimarySelection;

      else
          service.SetSelectedComponents(new[] { SelectedObject });
    }

    /// <summary>
    /// Reads the grid view's private flags field as a number; on runtime major version 6 it is cast
    /// through short, on other versions it goes through its enum type code.
    /// </summary>
    private static ushort FlagsConverter(object f)
    {
      if (Environment.Version.Major == 6)
        return (ushort)(short)f;

      var flags = (Enum)f;
      var typeCode = flags.GetTypeCode();
      return (ushort)Convert.ChangeType(flags, typeCode);
    }

    /// <summary>
    /// Tests bit 0x10 of the grid view's private flags; when set, the grid is mid selection change.
    /// </summary>
    private bool IsSelectionChangeAvailable()
    {
      const uint f_flagSelChange = 0x10;
      var flags = this.GetDynamicField("_gridView").GetDynamicField("_flags");
      // Mono's grid keeps no such flags.
      if (flags == null)
        return false;
      var val = FlagsConverter(flags);
      return (val & f_flagSelChange) > 0;
    }
  }
}
