// Stands in for the IDE AI assistant's provider of the code around syntax node ranges, for a prompt.
using System.Collections.Generic;
using JetBrains.ReSharper.Feature.Services.AI.AIConfiguration;
using JetBrains.ReSharper.Feature.Services.AI.CodeSetsProviding;
using JetBrains.ReSharper.Feature.Services.AI.Explain;

namespace JetBrains.ReSharper.Feature.Services.AI;

public interface ICodeSetProvider
{
  IEnumerable<CodeSet> GetCode(CodeRange[] ranges, CodeProviderOptions options);
}
