// Stands in for the IDE code model's C# local variable.

namespace JetBrains.ReSharper.Psi.CSharp.DeclaredElements;

public interface ICSharpLocalVariable : IDeclaredElement
{
  bool IsConstant { get; }

  ReferenceKind ReferenceKind { get; }
}
