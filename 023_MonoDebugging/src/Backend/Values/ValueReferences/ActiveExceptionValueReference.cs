/*
 * A read-only reference to the exception the thread is throwing. Its value, frame and parent are
 * looked up on the thread whenever they are asked for, so they follow the thread's current state.
 */
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Backend.Values.ValueReferences
{
  /// <summary>The exception a thread is throwing, read from the thread's adapter each time it is asked for.</summary>
  public class ActiveExceptionValueReference<TValue> : IValueReference<TValue> where TValue : class
  {
    private readonly IThread<object> myThread;
    private readonly IValueRoleFactory<TValue> myRoleFactory;

    public ActiveExceptionValueReference(IThread<object> thread, ITypeUniverse typeUniverse, IValueRoleFactory<TValue> roleFactory)
    {
      myThread = thread;
      myRoleFactory = roleFactory;
    }

    public MetadataLite.API.IMetadataTypeLite DeclaredType => null;
    public string DefaultName => ValueReferenceNamingUtil.GetActiveExceptionName();

    /// <summary>
    /// The thread's adapter must be a physical adapter for TValue, or the cast throws. The fetch
    /// options are not used.
    /// </summary>
    public TValue GetValue(IValueFetchOptions options) =>
      ((IThreadPhysicalAdapter<TValue>) myThread.PhysicalAdapter).GetActiveException();

    public bool IsWriteable => false;

    /// <summary>
    /// Every write throws, matching IsWriteable being false.
    /// </summary>
    public void SetValue(TValue value, IValueFetchOptions options) =>
      throw ValueErrors.ReadOnlyReference("The active exception is read-only");

    public ValueOriginKind OriginKind => ValueOriginKind.ExceptionObject;
    public ValueFlags DefaultFlags => ValueFlags.None;
    /// <summary>
    /// This is the thread's top frame at the time of the call, so it moves as the thread's call
    /// stack changes.
    /// </summary>
    public IStackFrame OriginatingFrame => myThread.CallStack.TopFrame;
    public IDebuggerHierarchyObject Parent => OriginatingFrame;

    /// <summary>
    /// The role factory picks the role from this reference.
    /// </summary>
    public IValueRole GetPrimaryRole(IValueFetchOptions options) => myRoleFactory.GetPrimaryRole(this, options);
  }
}
