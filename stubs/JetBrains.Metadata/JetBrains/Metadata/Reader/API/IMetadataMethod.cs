// Stand-in for the host metadata reader's method definition.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataMethod : IMetadataTypeMember
  {
    IMetadataParameter[] Parameters { get; }
    IMetadataReturnValue ReturnValue { get; }
    System.Reflection.MethodAttributes Attributes { get; }
    IMetadataTypeParameter[] TypeParameters { get; }
    /// <summary>The interface methods this method implements explicitly (its MethodImpl rows).</summary>
    System.Collections.Generic.IList<MethodSpecification> ImplementedMethods { get; }
  }
}
