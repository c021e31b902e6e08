/*
 * Resource editor for tests, preset with one created resource and an added-resource record. It
 * closes with OK as soon as it is shown, so no user input is needed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Resources;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.InTest
{
  internal sealed class TestResourceEditorForm : ResourceEditor
  {
    public TestResourceEditorForm(CreatedProjectResource resource, ProjectResource projectResource)
    {
      CreatedProjectResources.Add(resource);
      AddedResource = new AddedResourceInfo(null, projectResource);
    }

    public override AddedResourceInfo AddedResource { get; protected set; }

    /// <summary>
    /// The base OnShown is not called.
    /// </summary>
    protected override void OnShown(EventArgs e)
    {
      DialogResult = DialogResult.OK;
      Close();
    }

    public override List<CreatedProjectResource> CreatedProjectResources { get; } =
      new List<CreatedProjectResource>();
  }
}
