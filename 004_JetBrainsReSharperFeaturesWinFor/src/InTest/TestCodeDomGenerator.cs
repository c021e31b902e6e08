/*
 * Turns a CodeDOM compile unit into C# source text, using one shared C# provider and options with
 * C bracing style, which puts each opening brace on its own line.
 */
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using JetBrains.Annotations;
using Microsoft.CSharp;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.InTest;

public static class TestCodeDomGenerator
{
  [NotNull]
  private static readonly CodeDomProvider ourProvider = new CSharpCodeProvider();

  [NotNull]
  private static readonly CodeGeneratorOptions ourOptions = new()
  {
    BracingStyle = "C"
  };

  public static string GenerateCodeDom(CodeCompileUnit unit)
  {
    using StringWriter stringWriter = new();
    ourProvider.GenerateCodeFromCompileUnit(unit, stringWriter, ourOptions);
    return stringWriter.ToString();
  }
}
