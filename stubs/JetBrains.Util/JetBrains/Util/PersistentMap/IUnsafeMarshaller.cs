// Stands in for the platform's persistent-map marshaller contract: writes and reads one value.
using JetBrains.Serialization;

namespace JetBrains.Util.PersistentMap
{
  public interface IUnsafeMarshaller<T>
  {
    void Marshal(UnsafeWriter writer, T value);
    T Unmarshal(UnsafeReader reader);
  }
}
