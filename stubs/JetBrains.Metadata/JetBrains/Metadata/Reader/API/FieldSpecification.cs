// Stand-in for the host metadata reader's field with the type that owns it, as an instruction names it.
namespace JetBrains.Metadata.Reader.API
{
  public class FieldSpecification
  {
    public FieldSpecification(IMetadataField field, IMetadataClassType ownerType = null)
    {
      Field = field;
      OwnerType = ownerType;
    }

    public IMetadataField Field { get; }
    public IMetadataClassType OwnerType { get; }
  }
}
