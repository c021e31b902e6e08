/*
 * Base form for the resource dialogs. Subclasses set AddedResource and supply
 * CreatedProjectResources, and PreprocessName turns a user-typed name into a valid C# identifier.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using JetBrains.Annotations;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Resources
{
  class ResourceEditor : Form
  {
    [NotNull] 
    private readonly Regex myNamingRule = new("[\\W]");
    
    [NotNull]
    private readonly CodeDomProvider myCodeDomProvider = CodeDomProvider.CreateProvider("C#");

    public virtual AddedResourceInfo AddedResource { get; protected set; }
    public virtual List<CreatedProjectResource> CreatedProjectResources { get; }

    /// <summary>
    /// Any non-word character becomes '_', and a leading '_' is added if the result is still
    /// invalid. For example, "my logo" becomes "my_logo" and "1icon" becomes "_1icon".
    /// </summary>
    protected string PreprocessName(string name)
    {
      if (myCodeDomProvider.IsValidIdentifier(name))
        return name;
      
      var refactoredName = myNamingRule.Replace(name, "_");
      if (!myCodeDomProvider.IsValidIdentifier(refactoredName))
        return "_" + refactoredName;

      return refactoredName;
    }
  }
}
