// Stand-in for the runtime's metadata tables interface: where a loaded module's metadata lies in memory.
namespace JetBrains.Metadata.Access
{
  public interface IMetaDataTables2
  {
    int GetMetaDataStorage(out System.IntPtr start, out uint size);
  }
}
