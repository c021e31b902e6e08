using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.UI.Interop;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using IReifiedType = Mono.Debugging.TypeSystem.IReifiedType;

namespace Mono.Debugging.Win32.Values.ValueRoles
{
  /// <summary>
  /// A pointer or by-reference value of the CLR debugging API: the address it holds, and the value there read and
  /// written through the reference.
  /// </summary>
  public abstract class CorPointerLikeValueRoleBase : PointerLikeValueRoleBase<ICorValue>
  {
    protected CorPointerLikeValueRoleBase(IValueRoleFactory<ICorValue> roleFactory, IValueReference<ICorValue> valueReference,
      IReifiedType reifiedType, IValueFetchOptions creationOptions)
      : base(roleFactory, valueReference, reifiedType, creationOptions)
    {
    }

    /// <summary>What the value is, for the errors about it.</summary>
    protected abstract string Description { get; }

    private ICorDebugReferenceValue Reference =>
      ValueReference.GetValue(CreationOptions).Value.QI<ICorDebugReferenceValue>()
      ?? throw ValueErrors.ValueError($"The value is not {Description}");

    public override ICorValue UnderlyingValue
    {
      get
      {
        if (Reference.Dereference(out var value) < 0 || value == null)
          throw ValueErrors.ValueError($"Cannot dereference {Description} at 0x{Address:X}");
        return SimpleCorValue.Create(value);
      }
      set => value.Value.CopyTo(UnderlyingValue.Value);
    }

    public override bool CanWrite => true;

    public override ulong Address
    {
      get
      {
        Reference.GetValue(out var address).AssertSucceeded($"Could not read the address of {Description}");
        return address;
      }
    }
  }
}
