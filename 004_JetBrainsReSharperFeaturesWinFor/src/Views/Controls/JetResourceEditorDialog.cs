/*
 * A dialog for choosing an image either as a local resource loaded from a file or as an entry in a
 * project resource file, showing the choice in a preview box. The base constructor fills the combo
 * box with the project's resource files, and the two other constructors preselect a mode and a
 * current value. Radio buttons switch which group of controls is enabled, choosing a file fills
 * the list with its entry IDs, and choosing an ID resolves the resource. The caller reads the
 * result from AddedResource and from CreatedProjectResources.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Resources;
using JetBrains.Util;
using JetBrains.Util.Extension;
using ResourceEditor = JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Resources.ResourceEditor;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Views.Controls
{
  internal partial class JetResourceEditorDialog : ResourceEditor
  {
    /// <summary>
    /// Parent window for the file-open dialogs this class shows.
    /// </summary>
    [NotNull] private readonly IWin32Window myOwner;
    [NotNull] private readonly JetProjectResourceService myResourceService;
    /// <summary>
    /// Starts with no image and an empty project resource until the user picks something.
    /// </summary>
    public override AddedResourceInfo AddedResource { get; protected set; } = new AddedResourceInfo(null, ProjectResource.Empty);
    /// <summary>
    /// Gets one entry per image imported into a project resource file; this class only ever adds to
    /// it.
    /// </summary>
    public override System.Collections.Generic.List<CreatedProjectResource> CreatedProjectResources { get; } = new();

    public JetResourceEditorDialog(IServiceProvider provider)
    {
      myOwner = provider.GetService<WindowsFormsDesignerSurfaceControl>().NotNull("Owner != null");
      InitializeComponent();
      myResourceService = provider.GetService<JetProjectResourceService>().NotNull("ResourceService != null");

      var files = myResourceService.GetAllProjectResourceFiles().ToArray<object>();
      // With no resource files, the project-resource radio button is disabled, so only local mode
      // can be chosen.
      if (!files.IsEmpty())
        projectResourceComboBox.Items.AddRange(files);
      else
        projectResourceRibbonButton.Enabled = false;
    }

    public JetResourceEditorDialog(IServiceProvider provider, Image image)
      : this(provider)
    {
      localResourceRadioButton.Checked = true;
      AddedResource = new AddedResourceInfo(image, ProjectResource.Empty);
      UpdatePreview(image);
      ChangeActiveBlock(true);
    }

    public JetResourceEditorDialog(IServiceProvider provider, ProjectResource resource) : this(provider)
    {
      // Checking this raises its CheckedChanged handler, which selects the first file. The next
      // lines then select the resource's own file, which refills the list, and only then its ID.
      // That ID selection runs the list handler, which sets AddedResource again from the file's
      // lookup.
      projectResourceRibbonButton.Checked = true;
      ChangeActiveBlock(false);
      AddedResource = new AddedResourceInfo(null, resource);
      var file = myResourceService.GetProjectResourceFile(resource.StrongTypeName).NotNull("file != null");
      projectResourceComboBox.SelectedItem = file;
      projectResourceListBox.SelectedItem = resource.ID;
    }

    private void localResourceRadioButton_CheckedChanged(object sender, EventArgs e) =>
      ChangeActiveBlock(true);

    private void importLocalResourceButton_Click(object sender, EventArgs e)
    {
      using var openFileDialog = new OpenFileDialog();

      openFileDialog.RestoreDirectory = true;
      openFileDialog.Title = "Open";
      openFileDialog.Multiselect = false;

      // Cancelling or getting no file name leaves the current selection as it was.
      if (openFileDialog.ShowDialog(myOwner) != DialogResult.OK ||
          string.IsNullOrEmpty(openFileDialog.FileName)) return;

      var selectedImage = Image.FromFile(openFileDialog.FileName);
      AddedResource = new AddedResourceInfo(selectedImage, ProjectResource.Empty);
      UpdatePreview(selectedImage);
    }

    private void UpdatePreview(Image selectedImage) => previewPictureBox.Image = selectedImage;

    private void clearLocalResourceButton_Click(object sender, EventArgs e)
    {
      // Returns to the same empty state the dialog starts with.
      AddedResource = new AddedResourceInfo(null, ProjectResource.Empty);
      UpdatePreview(null);
    }

    private void projectResourceRibbonButton_CheckedChanged(object sender, EventArgs e)
    {
      ChangeActiveBlock(false);
      // Selecting the first file fills the list through the combo box handler.
      if (projectResourceComboBox.Items.Count != 0)
        projectResourceComboBox.SelectedItem = projectResourceComboBox.Items[0];
    }

    private void projectResourceListBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (projectResourceComboBox.SelectedItem is ProjectResourceFile selectedFile)
      {
        // Needs both a file and an ID selected. An unknown ID falls back to ProjectResource.Empty,
        // and a resource that is not an Image clears the preview.
        if (projectResourceListBox.SelectedItem is string selectedId)
        {
          var selectedResource = selectedFile[selectedId] ?? ProjectResource.Empty;
          AddedResource = new AddedResourceInfo(null, selectedResource);
          UpdatePreview(selectedResource.Resource as Image);
        }
      }
    }

    private void projectResourceImportButton_Click(object sender, EventArgs e)
    {
      using var openFileDialog = new OpenFileDialog();

      openFileDialog.RestoreDirectory = true;
      openFileDialog.Title = "Open";
      openFileDialog.Multiselect = true;
      openFileDialog.CheckPathExists = true;
      // Uses the standard image filter string built by the nested editor below.
      openFileDialog.Filter = DefaultImageEditor.ImageFilter;

      if (openFileDialog.ShowDialog(myOwner) != DialogResult.OK ||
          openFileDialog.FileNames.IsNullOrEmpty()) return;

      if (projectResourceComboBox.SelectedItem is ProjectResourceFile currentFile)
      {
        for (int index = 0; index < openFileDialog.FileNames.Length; index++)
        {
          var image = Image.FromFile(openFileDialog.FileNames[index]);
          // Keeps the text before the first dot, so "logo.small.png" gives "logo".
          var imageName = openFileDialog.SafeFileNames[index]?.Split('.').First();
          var correctName = PreprocessName(imageName);
          var resource = currentFile.AddResource(correctName, image);
          // The ID returned by AddResource is what gets recorded, listed and selected, not the
          // name that was passed in.
          CreatedProjectResources.Add(new CreatedProjectResource(openFileDialog.FileNames[index],
            resource.ID, currentFile, image.GetType().AssemblyQualifiedName));
          projectResourceListBox.Items.Add(resource.ID);
          // Each selection runs the list handler, so after the loop AddedResource and the preview
          // show the last imported image.
          projectResourceListBox.SelectedItem = resource.ID;
        }
      }
    }

    /// <summary>
    /// Enables only one group at a time: the local import and clear buttons, or the project combo,
    /// list and import controls.
    /// </summary>
    private void ChangeActiveBlock(bool activateLocalResources)
    {
      importLocalResourceButton.Enabled = activateLocalResources;
      clearLocalResourceButton.Enabled = activateLocalResources;
      projectResourceComboBox.Enabled = !activateLocalResources;
      projectResourceListBox.Enabled = !activateLocalResources;
      projectResourceImportButton.Enabled = !activateLocalResources;
    }

    private void projectResourceComboBox_SelectionChangeCommitted(object sender, EventArgs e)
    {
      // Clearing first stops IDs from the previously selected file from staying in the list; with
      // no file selected the list stays empty.
      projectResourceListBox.Items.Clear();
      if (projectResourceComboBox.SelectedItem is ProjectResourceFile selectedFile)
        projectResourceListBox.Items.AddRange(selectedFile.GetAllFields().ToArray<object>());
    }

    /// <summary>
    /// Subclasses ImageEditor only to reach its protected static CreateFilterEntry.
    /// </summary>
    private class DefaultImageEditor : ImageEditor
    {
      private static readonly ImageEditor ourEditor = new();
      public static readonly string ImageFilter = CreateFilterEntry(ourEditor);
    }
  }
}
