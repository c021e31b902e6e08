// Stand-in for the CLR debugging API interface ICorDebugProcess5: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugProcess5
  {
    int GetGCHeapInformation(out COR_HEAPINFO heapInfo);
    int EnumerateHeap(out ICorDebugHeapEnum heapEnum);
    int GetTypeForTypeID(COR_TYPEID typeId, out ICorDebugType type);
    int GetTypeID(ulong obj, out COR_TYPEID id);
    int GetObject(ulong address, out ICorDebugObjectValue value);
    int GetTypeLayout(COR_TYPEID id, out COR_TYPE_LAYOUT layout);
    int GetArrayLayout(COR_TYPEID id, out COR_ARRAY_LAYOUT layout);
    int GetTypeFields(COR_TYPEID id, uint celt, COR_FIELD[] fields, out uint fetched);

    /// <summary>The binding's returning form of <see cref="GetTypeLayout(COR_TYPEID, out COR_TYPE_LAYOUT)"/>; throws on a failed call.</summary>
    COR_TYPE_LAYOUT GetTypeLayout(COR_TYPEID id)
    {
      var hr = GetTypeLayout(id, out var layout);
      if (hr < 0) throw new System.Runtime.InteropServices.COMException("GetTypeLayout", hr);
      return layout;
    }

    /// <summary>The binding's interface query: this process as <typeparamref name="T"/>; throws when it does not implement it.</summary>
    T QueryInterface<T>() where T : class => (T)this;
  }
}
