using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using Microsoft.CSharp;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.CodeGenerator
{
  /// <summary>
  /// Writes CodeDom members as C#, through the framework's C# provider.
  /// </summary>
  public class JetCSharpCodeGenerator
  {
    private readonly CSharpCodeProvider myProvider = new();

    public void GenerateCodeFromMember(CodeTypeMember member, TextWriter writer, CodeGeneratorOptions options) =>
      myProvider.GenerateCodeFromMember(member, writer, options);
  }
}
