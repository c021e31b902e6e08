/*
 * Assembly loader that starts with no search paths and keeps a set of assemblies: the core
 * runtime, CodeDom, WinForms design, component design, this assembly and the one defining
 * Document. Each assembly the base loader resolves by name is added to the set. The set ignores
 * duplicates.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Reflection;
using System.Resources;
using EnvDTE;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Loading;
using JetBrains.Util;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface
{
  public class WinFormsDesignerAssemblyLoader : DesignerAssemblyLoader
  {
    public WinFormsDesignerAssemblyLoader(ILogger? logger) : base(logger, new FileSystemPath[] { })
    {
      SearchableAssemblies = new HashSet<Assembly>
      {
        typeof(object).Assembly,
        typeof(System.CodeDom.CodeCompileUnit).Assembly,
        typeof(System.Windows.Forms.Design.ComponentEditorForm).Assembly,
        typeof(ComponentDesigner).Assembly,
        typeof(JetDesignSurface).Assembly,
        typeof(Document).Assembly,
      };
    }

    public HashSet<Assembly>? SearchableAssemblies { get; }
    
    
    public override Assembly GetAssemblyByName(string fullAssemblyName)
    {
      var assemblyByName = base.GetAssemblyByName(fullAssemblyName);

      // An unresolved name returns null and leaves the set unchanged.
      if (assemblyByName is null)
        return null;

      SearchableAssemblies.Add(assemblyByName);

      return assemblyByName;
    }
  }
}
