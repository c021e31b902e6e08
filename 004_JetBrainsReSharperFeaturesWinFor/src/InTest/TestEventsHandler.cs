/*
 * Connects test-model signals to actions on a live designer surface: clicking a control to force
 * an event handler, dropping the selected toolbox item into a control, and adding an image as a
 * project resource through the resource editor. Each handler stays subscribed for the given
 * lifetime and finds its target control by a recursive name search. Lookup failures set the shared
 * error property instead of throwing. The resource handler runs the real Bitmap UITypeEditor, but
 * gives it a prepared editor form and a minimal descriptor context.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Interop.WinApi;
using JetBrains.Lifetimes;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Resources;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Views.Controls;
using JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model;
using JetBrains.Reflection;
using JetBrains.Util;
using JetBrains.Util.Extension;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.InTest;

public static class TestEventsHandler
{
  public static void RegisterGeneratorHandler(in Lifetime lifetime,
                                              ISignal<string> testModelForceGenerateEventHandler,
                                              JetDesignSurface designSurface,
                                              IViewableProperty<ExternalException> designerModelErrorMessage)
  {
    testModelForceGenerateEventHandler.Advise(lifetime, controlName =>
    {
      // The surface view must be a Control to search; otherwise the error message names what the
      // view was, and the signal value is ignored.
      if (designSurface.View is not Control rootControl)
      {
        designerModelErrorMessage.Value = new ExternalException($"Can't find root control in test : {designSurface.View}", string.Empty, ExceptionPresentation.AsException);
        return;
      }

      Control? control = FindControlByName(rootControl, controlName);

      if (control == null)
      {
        designerModelErrorMessage.Value = new ExternalException("Can't find control by name '" + controlName + "' to generate event handler", string.Empty,
          ExceptionPresentation.AsException);
        return;
      }

      // PostMessage queues the message and returns without waiting, so the control handles both
      // non-client button-down messages later, back to back, on its UI thread. Reading Handle
      // creates the window handle if it does not exist yet.
      User32Dll.Helpers.PostMessage(control.Handle, WindowsMessages.WM_NCLBUTTONDOWN, IntPtr.Zero, IntPtr.Zero);
      User32Dll.Helpers.PostMessage(control.Handle, WindowsMessages.WM_NCLBUTTONDOWN, IntPtr.Zero, IntPtr.Zero);
    });
  }

  public static void RegisterAddItemHandler(in Lifetime lifetime,
                                            [NotNull] ISignal<string> testModelForceAddElementToSurface,
                                            [NotNull] JetDesignSurface designSurface,
                                            [NotNull] IViewableProperty<ExternalException> designerModelErrorMessage,
                                            [NotNull] ISignal<bool> designerModelRequestUpdate)
  {
    // Each signal value names the parent that should receive the toolbox item currently selected
    // in the toolbox service.
    testModelForceAddElementToSurface.Advise(lifetime, controlName =>
    {
      if (designSurface.View is not Control rootControl)
      {
        designerModelErrorMessage.Value = new ExternalException($"Can't find root control in test : {designSurface.View}", string.Empty, ExceptionPresentation.AsException);
        return;
      }

      IToolboxService toolboxService = designSurface.GetService<IToolboxService>();

      ToolboxItem? toolboxItem = toolboxService.GetSelectedToolboxItem();
      if (toolboxItem == null)
      {
        designerModelErrorMessage.Value = new ExternalException("Required item doesn't select it toolbox", string.Empty, ExceptionPresentation.AsException);
        return;
      }

      // An empty name picks the first child of the root's first child as the parent, so both
      // levels must hold at least one control; any other name is searched for recursively.
      Control? parentControl = controlName.Equals(string.Empty) ? rootControl.Controls[0].Controls[0] : FindControlByName(rootControl, controlName);

      if (parentControl == null)
      {
        designerModelErrorMessage.Value = new ExternalException("Can't find control by name '" + controlName + "' add new item", string.Empty, ExceptionPresentation.AsException);
        return;
      }

      // The designer host is read by reflection from a private field of the surface, trying the
      // first name and then the second; the cast assumes one of them is set.
      IDesignerHost designerHost = (IDesignerHost)(designSurface.GetDynamicField("_host", null) ?? designSurface.GetDynamicField("_designerHost", null))!; // Mono names it _designerHost
      // The parent's designer must implement IToolboxUser; ToolPicked lets that designer create
      // the selected item inside the parent, and the update signal is fired afterwards.
      IToolboxUser toolboxUser = (IToolboxUser)designerHost.GetDesigner(parentControl)!;

      toolboxUser.ToolPicked(toolboxItem);

      designerModelRequestUpdate.Fire(true);
    });
  }

  [CanBeNull]
  private static Control? FindControlByName(Control root, string name)
  {
    foreach (Control control in root.Controls)
    {
      if (control.Name == name || control.Site?.Name == name)
        return control;
    }

    foreach (Control control2 in root.Controls)
    {
      Control? control = FindControlByName(control2, name);
      if (control != null)
        return control;
    }

    return null;
  }

  public static void RegisterGlobalResourceHandler(in Lifetime lifetime,
                                                   [NotNull] JetDesignSurface designSurface,
                                                   [NotNull] ISignal<TestResourceGenerationInfo> testModelForceGenerateGlobalResource,
                                                   IViewableProperty<ExternalException> designerModelErrorMessage)
  {
    testModelForceGenerateGlobalResource.Advise(lifetime, info =>
    {
      string testModelForceGenerateResourceControl = info.Control;

      Control? control = FindControlByName((Control)designSurface.View, testModelForceGenerateResourceControl);
      if (control == null)
      {
        designerModelErrorMessage.Value = new ExternalException("Can't find control by name '" + testModelForceGenerateResourceControl + "'", string.Empty,
          ExceptionPresentation.AsException);
        return;
      }

      // The property grid is reached by climbing four parents from the surface view to the
      // enclosing WindowsFormsDesignerSurfaceControl, so this depends on that exact nesting.
      JetPropertyGrid? jetPropertyGrid = ((WindowsFormsDesignerSurfaceControl?)((Control)designSurface.View)?.Parent.Parent.Parent.Parent)?.jetPropertyGrid;
      if (jetPropertyGrid == null)
      {
        designerModelErrorMessage.Value = new ExternalException("Can't find property grid", string.Empty, ExceptionPresentation.AsException);
        return;
      }

      // The editor registered for Bitmap must be JetResourceEditor, because the EditValue call
      // below runs that editor.
      object? editor = TypeDescriptor.GetEditor(typeof(Bitmap), typeof(UITypeEditor));
      if (editor is not JetResourceEditor)
      {
        designerModelErrorMessage.Value = new ExternalException("Current editor : " + (editor?.GetType().FullName ?? "null") + ", expected : JetResourceEditor", string.Empty,
          ExceptionPresentation.AsException);
        return;
      }

      PropertyDescriptor backgroundImageProperty = TypeDescriptor.GetProperties(control)["BackgroundImage"];

      ProjectResourceFile? projectResourceFile = designSurface.GetService<JetProjectResourceService>()!.GetAllProjectResourceFiles().FirstOrDefault();
      if (projectResourceFile == null)
      {
        designerModelErrorMessage.Value = new ExternalException("Can't find any resource files", string.Empty, ExceptionPresentation.AsException);
        return;
      }

      // TryParse yields FileSystemPath.Empty for text that is not a valid path.
      FileSystemPath relativeResourcePath = FileSystemPath.TryParse(info.Resource.Path.Path);
      if (relativeResourcePath == FileSystemPath.Empty)
      {
        designerModelErrorMessage.Value = new ExternalException($"Invalid test resource path {relativeResourcePath}", string.Empty, ExceptionPresentation.AsException);
        return;
      }

      Image image = Image.FromFile(relativeResourcePath.FullPath);

      // The resource is named after the file without its extension, so a path ending in logo.png
      // adds a resource named logo.
      ProjectResource addedResource = projectResourceFile.AddResource(relativeResourcePath.NameWithoutExtension, image)!;

      TestResourceEditorForm resourceEditorForm = new(new CreatedProjectResource(relativeResourcePath.FullPath, addedResource.ID, projectResourceFile, image.GetType().AssemblyQualifiedName!), addedResource);

      // Editor services are layered over the surface: the test form, and the grid's internal view
      // as IWindowsFormsEditorService, read from whichever of two private field names exists. Any
      // other service falls through to the surface.
      ServiceContainer serviceContainer = new(designSurface);
      serviceContainer.AddService(resourceEditorForm);
      serviceContainer.AddService((IWindowsFormsEditorService)(jetPropertyGrid.GetDynamicField("gridView", null) ?? jetPropertyGrid.GetDynamicField("property_grid_view", null))!); // Mono names it property_grid_view
      // EditValue gets the control as its current value and a context aimed at BackgroundImage;
      // its result becomes the control's background.
      object value = ((UITypeEditor)editor).EditValue(new TestTypeDescriptorContext(serviceContainer, control, backgroundImageProperty), serviceContainer, control)!;
      control.BackgroundImage = (Image)value;
    });
  }

  /// <summary>
  /// Minimal context handed to the editor: services come from the given provider, Container is
  /// null, and change notification always allows the edit and does nothing afterwards.
  /// </summary>
  internal class TestTypeDescriptorContext : ITypeDescriptorContext, IServiceProvider
  {
    private readonly IServiceProvider myServiceProvider;

    public TestTypeDescriptorContext([NotNull] IServiceProvider serviceProvider, [NotNull] Control instance, [NotNull] PropertyDescriptor descriptor)
    {
      myServiceProvider = serviceProvider;
      Instance = instance;
      PropertyDescriptor = descriptor;
    }

    public object GetService(Type serviceType)
    {
      return myServiceProvider.GetService(serviceType);
    }

    public bool OnComponentChanging()
    {
      return true;
    }

    public void OnComponentChanged()
    {
    }

    public IContainer? Container => null;

    public object Instance { get; }

    [NotNull]
    public PropertyDescriptor PropertyDescriptor { get; }
  }
}
