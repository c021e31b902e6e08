// Stand-in for the host metadata reader's type reference.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataType
  {
    string FullName { get; }
#if NETCOREAPP
    /// <summary>The assembly a type name names for its class; null when it names none.</summary>
    string AssemblyQualification => (this as IMetadataClassType)?.Type?.DeclaringAssemblyName?.FullName;
#endif
  }
}
