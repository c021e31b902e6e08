// Stand-in for the host metadata reader's method with the type that owns it, as a call names it.
namespace JetBrains.Metadata.Reader.API
{
  public class MethodSpecification
  {
    public MethodSpecification(IMetadataMethod method, IMetadataClassType ownerType)
    {
      Method = method;
      OwnerType = ownerType;
    }

    public IMetadataMethod Method { get; }

    public IMetadataClassType OwnerType { get; }
  }
}
