using System.CodeDom;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services
{
  /// <summary>
  /// Cleans a serialized CodeDom unit before it goes to the IDE.
  /// </summary>
  public interface IJetDesignerUnitPostProcessor
  {
    CodeCompileUnit Process(CodeCompileUnit unit);
  }
}
