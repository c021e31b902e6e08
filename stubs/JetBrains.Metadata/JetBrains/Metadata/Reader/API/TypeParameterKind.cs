// Stand-in for the host metadata reader's kind of generic parameter: of a type or of a method.
namespace JetBrains.Metadata.Reader.API
{
  public enum TypeParameterKind
  {
    TYPE,
    METHOD
  }
}
