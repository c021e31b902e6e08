using System.Collections.Generic;
using JetBrains.Rider.Model;

namespace Mono.Debugging.Backend.DFA
{
  /// <summary>
  /// The frontend's request to start execution prediction: the source of the stopped class (and its other partial
  /// declarations), the preprocessor symbols to parse them with, and how the result is shown.
  /// </summary>
  public class NewDFAInfoDto
  {
    public NewDFAInfoDto(IList<DfaClassDeclarationInfoDto> classDeclarationInfos, IEnumerable<string> preprocessorSymbols,
      bool isColorizedUI, bool isTopLevelStatement)
    {
      ClassDeclarationInfos = classDeclarationInfos;
      PreprocessorSymbols = preprocessorSymbols;
      IsColorizedUI = isColorizedUI;
      IsTopLevelStatement = isTopLevelStatement;
    }

    public IList<DfaClassDeclarationInfoDto> ClassDeclarationInfos { get; }
    public IEnumerable<string> PreprocessorSymbols { get; }
    public bool IsColorizedUI { get; }
    public bool IsTopLevelStatement { get; }
  }
}
