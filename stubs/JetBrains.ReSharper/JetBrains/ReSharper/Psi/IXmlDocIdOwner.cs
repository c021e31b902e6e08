// Stands in for the IDE code model's element with a documentation id.

namespace JetBrains.ReSharper.Psi;

public interface IXmlDocIdOwner : IDeclaredElement
{
  string XMLDocId { get; }
}
