/*
 * Holds resource data for the designer. ResourceFile keeps a resx byte buffer together with a
 * Dirty or Clean flag. When a writer produces new bytes, it flips the shared designer state to
 * PARSING. ProjectResourceFile loads the entries of a project resx into a dictionary and hands
 * them out as ProjectResource values, giving new images unique names. The two small structs carry
 * the results of the resource dialog, namely the chosen image with its project resource and each
 * resource created along the way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Resources;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model;
using JetBrains.Util;
using JetBrains.Util.Extension;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Resources
{
  public readonly struct AddedResourceInfo
  {
    public AddedResourceInfo(Image value, ProjectResource projectResource)
    {
      Value = value;
      ProjectResource = projectResource;
    }

    public Image Value { get; }
    public ProjectResource ProjectResource { get; }
  }

  public readonly struct CreatedProjectResource
  {
    public CreatedProjectResource(string resourcePath, string resourceName, ProjectResourceFile file, string typeName)
    {
      ResourcePath = resourcePath;
      ResourceName = resourceName;
      File = file;
      TypeName = typeName;
    }
    
    public string ResourcePath { get; }
    public string ResourceName { get; }
    public ProjectResourceFile File { get; }
    public string TypeName { get; }
  }
  
  public class ResourceFile
  {
    public enum ResourceState {Dirty, Clean}
    
    /// <summary>
    /// Starts Clean. Each writer callback sets it to Dirty, and it goes back to Clean only when
    /// Buffer is read.
    /// </summary>
    public ResourceState State { get; private set; } = ResourceState.Clean;

    private byte[] myBuffer;
    private readonly IViewableProperty<ExternalDesignerState> myDesignerState;
    
    public ResourceFile(byte[] file, IViewableProperty<ExternalDesignerState> designerState)
    {
      myBuffer = file;
      myDesignerState = designerState;
    }

    /// <summary>
    /// Without initial bytes, it writes an empty resx through a writer that is disposed at once,
    /// and the buffer is filled from that writer's callback.
    /// </summary>
    public ResourceFile(IViewableProperty<ExternalDesignerState> designerState)
    {
      myDesignerState = designerState;
      GenerateDefaultResXFile();
    }

    public byte[] Buffer
    {
      get
      {
        // Reading Buffer is what marks the file clean, so any read, even one just to inspect the
        // bytes, clears the Dirty flag.
        State = ResourceState.Clean;
        return myBuffer;
      }
      private set => myBuffer = value;
    }

    public ResXResourceWriter GetWriter()
    {
      // The callback stores the new bytes first, then marks the file Dirty, then sets the designer
      // state to PARSING. It uses the private setter, which does not touch State.
      return new JetResxWriter(new MemoryStream(), bytes =>
      {
        Buffer = bytes;
        State = ResourceState.Dirty;
        myDesignerState.Value = ExternalDesignerState.PARSING;
      });
    }

    public ResXResourceReader GetReader(IServiceProvider serviceProvider)
    {
      // Each call opens a new stream over the current buffer. Types are resolved through the
      // provider's ITypeResolutionService.
      return new ResXResourceReader(new MemoryStream(myBuffer), serviceProvider.GetService<ITypeResolutionService>());
    }

    private void GenerateDefaultResXFile()
    {
      var writer = new JetResxWriter(new MemoryStream(), bytes => myBuffer = bytes);
      writer.Dispose();
    }
  }
  
  public class ProjectResourceFile
  {
    [NotNull]
    private readonly Dictionary<string, object> myResourceValues = new ();
    
    public ProjectResourceFile(byte[] content, string relativePath, string strongTypeName, string projectFolder)
    {
      StrongTypeName = strongTypeName;
      RelativePath = relativePath;
      
      // The resx path is built from the parent directory of projectFolder. For example,
      // "/p/App.csproj" with "Forms/Res.resx" gives "/p/Forms/Res.resx", and BasePath "/p/Forms"
      // makes file references inside the resx resolve from that folder.
      var resxFilePath = FileSystemPath.Parse(projectFolder, FileSystemPathInternStrategy.None).Directory / relativePath;
      using var reader = new ResXResourceReader(new MemoryStream(content)) { BasePath = resxFilePath.Directory.FullPath };
      foreach (DictionaryEntry resource in reader)
      {
        // Dictionary.Add throws ArgumentException if the reader yields the same key twice.
        myResourceValues.Add((string)resource.Key, resource.Value);
      }
    }

    public string StrongTypeName { get; }
    public string RelativePath { get; }

    /// <summary>
    /// Reading a missing id returns null, not ProjectResource.Empty. The setter ignores null and
    /// overwrites any entry with the same ID.
    /// </summary>
    public ProjectResource? this[string id]
    {
      get
      {
        return myResourceValues.TryGetValue(id, out var val) ? new ProjectResource(StrongTypeName, id, val) : null;
      }
      private set
      {
        if (value == null)
          return;

        var projRes = value.Value;
        myResourceValues[projRes.ID] = projRes.Resource;
      }
    }

    public ProjectResource AddResource(string id, Image value)
    {
      var resource = CreateUniqueName(id);
      var projRes = new ProjectResource(StrongTypeName, resource, value);
      this[resource] = projRes;
      return projRes;
    }

    public void RemoveResource(string id)
    {
      myResourceValues.Remove(id);
    }

    /// <summary>
    /// Appends a counter until the name is free. For example, with "logo" and "logo1" both taken,
    /// "logo" becomes "logo2".
    /// </summary>
    private string CreateUniqueName(string baseName)
    {
      var name = baseName;
      var i = 1;

      while (myResourceValues.ContainsKey(name))
        name = $"{baseName}{i++}";

      return name;
    }

    /// <summary>
    /// Returns the dictionary's live key collection, so resources added or removed later show up in
    /// it.
    /// </summary>
    public IEnumerable<object> GetAllFields()
    {
      return myResourceValues.Keys;
    }

    public override string ToString()
    {
      return RelativePath;
    }
  }
}
