// Stands in for the Roslyn worker's model: a refactoring an analyzer assembly offers.
namespace JetBrains.Roslyn.Host.Models;

public sealed record RdRefactoringProvider(string RefactoringClass, string Text);
