/*
 * Serves as the context handed to UITypeEditor calls: one object acts as service provider,
 * ITypeDescriptorContext and IWindowsFormsEditorService. Requests for those two interfaces return
 * the context itself, and every other request goes to the designed component's site. Change
 * notifications go to an IComponentChangeService that is looked up once and cached. EditValue
 * builds a context for a named property and runs its editor, while the three-argument constructor
 * adds a designer verb that opens a CollectionEditor on the target property's value.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Editors
{
  internal class JetEditorServiceContext : IWindowsFormsEditorService, ITypeDescriptorContext
  {
    private readonly ComponentDesigner myDesigner;
    private readonly PropertyDescriptor myTargetProperty;
    private IComponentChangeService myComponentChangeService;

    internal JetEditorServiceContext(ComponentDesigner designer)
    {
      myDesigner = designer;
    }

    /// <summary>
    /// With a null property, the component's default property becomes the target only if its type
    /// implements ICollection; otherwise the target stays null.
    /// </summary>
    internal JetEditorServiceContext(ComponentDesigner designer, PropertyDescriptor property)
    {
      myDesigner     = designer;
      myTargetProperty = property;

      // If no property was given, find the default property.
      // We do this to provide a context when none is passed in.
      if (property == null)
      {
        property = TypeDescriptor.GetDefaultProperty(designer.Component);
        if (property != null && typeof(ICollection).IsAssignableFrom(property.PropertyType))
          myTargetProperty = property;
      }
    }

    internal JetEditorServiceContext(ComponentDesigner designer, PropertyDescriptor property, string newVerbText)
      : this(designer, property)
    {
      myDesigner.Verbs.Add(new DesignerVerb(newVerbText, OnEditItems));
    }

    /// <summary>
    /// Resolved on first use through this context's own GetService, which forwards to the
    /// component's site, and then kept for later calls.
    /// </summary>
    private IComponentChangeService ChangeService =>
      myComponentChangeService ??= this.GetService<IComponentChangeService>();

    // ITypeDescriptorContext
    //
    IContainer ITypeDescriptorContext.Container => myDesigner?.Component?.Site?.Container;
    void ITypeDescriptorContext.OnComponentChanged() =>
      ChangeService.OnComponentChanged(myDesigner.Component, myTargetProperty, null, null);
    bool ITypeDescriptorContext.OnComponentChanging()
    {
      ChangeService.OnComponentChanging(myDesigner.Component, myTargetProperty);
      return true;
    }

    object ITypeDescriptorContext.Instance => myDesigner.Component;
    PropertyDescriptor ITypeDescriptorContext.PropertyDescriptor {
      get => myTargetProperty;
    }

    object IServiceProvider.GetService(Type serviceType)
    {
      if (serviceType == typeof(ITypeDescriptorContext) || serviceType == typeof(IWindowsFormsEditorService))
        return this;

      if (myDesigner?.Component?.Site != null)
        return myDesigner.Component.Site.GetService(serviceType);

      return null;
    }

    // IWindowsFormsEditorService
    //
    void IWindowsFormsEditorService.CloseDropDown()
    {
    }

    void IWindowsFormsEditorService.DropDownControl(Control control)
    {
    }

    /// <summary>
    /// Prefers the host's IUIService when there is one. Otherwise it shows the dialog modally with
    /// the component as owner, which is null unless the component implements IWin32Window.
    /// </summary>
    DialogResult IWindowsFormsEditorService.ShowDialog(Form dialog)
    {
      var uiService = this.GetService<IUIService>();
      if (uiService != null)
        return uiService.ShowDialog(dialog);

      return dialog.ShowDialog(myDesigner.Component as IWin32Window);
    }

    /// <summary>
    /// Looks up propertyName on objectToChange and runs that property's UITypeEditor with a new
    /// context. The result is written back only when it differs by reference from the value read
    /// before, and it is returned either way.
    /// </summary>
    public static object EditValue(ComponentDesigner designer, object objectToChange, string propertyName)
    {
      var propertyDescriptor   = TypeDescriptor.GetProperties(objectToChange)[propertyName];
      var context              = new JetEditorServiceContext(designer, propertyDescriptor);
      var editor               = propertyDescriptor.GetEditor(typeof(UITypeEditor)) as UITypeEditor;
      var originalValue        = propertyDescriptor.GetValue(objectToChange);
      var value                = editor.EditValue(context, context, originalValue);
      if (value != originalValue)
        propertyDescriptor.SetValue(objectToChange, value);

      return value;
    }

    /// <summary>
    /// Verb handler that reads the target property from the designed component. It opens an editor
    /// only when that value is non-null and its editor is a CollectionEditor, and the returned
    /// value is not written back.
    /// </summary>
    private void OnEditItems(object sender, EventArgs e)
    {
      object target = myTargetProperty.GetValue(myDesigner.Component);

      if (target != null)
      {
        var originalEditor             = TypeDescriptor.GetEditor(target, typeof(UITypeEditor)) as UITypeEditor;
        var editor = originalEditor as CollectionEditor;
        editor?.EditValue(this, this, target);
      }
    }
  }

  internal class StartFileNameEditor : FileNameEditor
  {
    protected override void InitializeDialog(OpenFileDialog openFile)
    {
      openFile.Filter = "All files (*.*)|*.*";
      openFile.Title  = "Select application or document to start";
    }
  }

  internal class WorkingDirectoryEditor : FolderNameEditor
  {
    protected override void InitializeDialog(FolderBrowser folderBrowser)
    {
      folderBrowser.Description = "Select the folder that the process will use as an initial working directory";
    }
  }
}
