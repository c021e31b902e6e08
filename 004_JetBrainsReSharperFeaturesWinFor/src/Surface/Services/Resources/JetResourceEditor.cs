/*
 * Edits Image properties through a modal project-resource dialog when a JetProjectResourceService
 * is available. Components without a site fall back to the standard ImageEditor. When the dialog
 * is confirmed, resources created in it are registered with the service, and the chosen project
 * resource is remembered per property in the site's IDictionaryService. When the dialog is
 * cancelled, those resources are removed from their files and the value is left as it was.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.InTest;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Views.Controls;
using JetBrains.Util;
using JetBrains.Util.Extension;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Resources
{
  public class JetResourceEditor : UITypeEditor
  {

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext? context)
    {
      if (context?.PropertyDescriptor is null)
        return UITypeEditorEditStyle.None; 
      
      var type = context.PropertyDescriptor.PropertyType;
      // The modal style is offered only for Image-typed properties, and only while the resource
      // service can be found. Every other case gets the base class's style.
      if (typeof(Image).IsAssignableFrom(type) && context.TryGetService<JetProjectResourceService>() is not null)
        return UITypeEditorEditStyle.Modal;
      
      return base.GetEditStyle(context);
    }

    public override object? EditValue(ITypeDescriptorContext? context, IServiceProvider? provider, object? value)
    {
      if (context?.PropertyDescriptor is null || context.Instance is null || provider is null)
        return value;

      // Instances that are not sited components cannot reach a dictionary service, so they go to
      // the plain image editor.
      if (context.Instance is not IComponent { Site: not null })
        return UseDefaultEditor(context, value);
      
      var editorService = context.GetService<IWindowsFormsEditorService>().NotNull("editorService != null");
      var dictionaryService = ((IComponent)context.Instance).Site.GetService<IDictionaryService>().NotNull("dictionaryService != null");
      var resourceSevice = context.GetService<JetProjectResourceService>().NotNull("resourceSevice != null");
      // There is one key per property, such as "JetProjectResource-BackgroundImage". Storing the
      // chosen resource under it lets the next edit open the dialog on that resource instead of on
      // the raw image.
      var resourceKey = "JetProjectResource-" + context.PropertyDescriptor.NotNull("PropertyDescriptor != null").Name;
      
      ResourceEditor GetResourceEditor()
      {
        // Under the test descriptor context the form comes from the provider, so tests can drive
        // the dialog.
        return context switch
        {
          TestEventsHandler.TestTypeDescriptorContext => provider.GetService<TestResourceEditorForm>(),
          _ => dictionaryService.GetValue(resourceKey) switch
          {
            ProjectResource resource => new JetResourceEditorDialog(provider, resource),
            _ => new JetResourceEditorDialog(provider, value as Image)
          }
        };
      }
      var resourceEditor = GetResourceEditor();
      if (editorService.ShowDialog(resourceEditor) != DialogResult.OK)
      {
        // Resources the dialog added to resx files are taken out again, so a cancelled edit leaves
        // those files as they were.
        foreach (var createdProjectResource in resourceEditor.CreatedProjectResources)
        {
          createdProjectResource.File.RemoveResource(createdProjectResource.ResourceName);
        }
        return value;
      }
      foreach (var createdProjectResource in resourceEditor.CreatedProjectResources)
        resourceSevice.AddProjectResourceItem(createdProjectResource);
      
      var addedResource = resourceEditor.AddedResource;
      // Equal to Empty means a plain image with no project resource was chosen. The stored key is
      // cleared and the image itself becomes the value.
      if (addedResource.ProjectResource == ProjectResource.Empty)
      {
        dictionaryService.SetValue(resourceKey, null);
        return addedResource.Value;
      }

      dictionaryService.SetValue(resourceKey, addedResource.ProjectResource);
      return addedResource.ProjectResource.Resource;
    }

    public override bool GetPaintValueSupported(ITypeDescriptorContext? context)
    {
      // Painting is always attempted; PaintValue simply draws nothing for values that are not
      // images.
      return true;
    }

    public override void PaintValue(PaintValueEventArgs e)
    {
      if (e.Value is not Image image)
        return;
      
      e.Graphics.DrawRectangle(SystemPens.WindowFrame, e.Bounds);
      e.Graphics.DrawImage(image, e.Bounds);
    }
    
    private static object? UseDefaultEditor(ITypeDescriptorContext? context, object? value)
    {
      var type = context.PropertyDescriptor.NotNull("PropertyDescriptor != null").PropertyType;
      // The fallback only handles Image properties. Any other property keeps its value.
      if (!typeof(Image).IsAssignableFrom(type))
        return value;

      var editor = new ImageEditor();
      return editor.EditValue(context, value);
    }
  }
}
