// Stands in for the IDE AI assistant's piece of code from one file that goes into a prompt.
using JetBrains.ReSharper.Psi;

namespace JetBrains.ReSharper.Feature.Services.AI.CodeSetsProviding;

public sealed record CodeSet(IPsiSourceFile PsiSourceFile, string Code);
