// Stand-in for the CLR debugging API interface ICorDebugValue: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugValue
  {
    int GetType(out CorElementType type);
    int GetSize(out uint size);
    int GetAddress(out ulong address);

    /// <summary>The binding's interface query: this value as <typeparamref name="T"/>, or null when it does not implement it.</summary>
    T QueryInterfaceOrNull<T>() where T : class => this as T;
  }
}
