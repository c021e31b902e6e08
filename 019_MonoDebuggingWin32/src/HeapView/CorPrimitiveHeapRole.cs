/*
 * Reads the primitive value of a heap object straight from debuggee memory, using the element type
 * to choose how the bytes are decoded and the type layout to locate them.
 */
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.UI.Interop;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Win32.TypeSystem;

namespace Mono.Debugging.Win32.HeapView
{
    public class CorPrimitiveHeapRole : CorHeapRoleBase, IPrimitiveValueRole<ICorValue>
    {
        private readonly CorElementType myElementType;
        private readonly COR_TYPE_LAYOUT myTypeLayout;

        public CorPrimitiveHeapRole(CorElementType elementType, CorReifiedType reifiedType, COR_TYPE_LAYOUT typeLayout,
            CorHeapValueReferenceBase valueReference, ICorDebugProcess5 corDebugProcess,
            IValueFetchOptions creationOptions) : base(reifiedType, valueReference, corDebugProcess, creationOptions)
        {
            myElementType = elementType;
            myTypeLayout = typeLayout;
        }

        public bool IsBoxed => HeapReference.IsBoxed;

        public object GetPrimitive()
        {
            var corDebugProcess = CorDebugProcess.QIStrong<ICorDebugProcess>();
            // Boxed values sit after the box header, so boxOffset is added; for example, address A
            // with boxOffset 8 is read at A+8, while an unboxed value is read at A itself.
            var value = ValueTypeUtils.GetValueByAddress(corDebugProcess, myElementType,
                HeapReference.ExactValueAddress + (IsBoxed ? myTypeLayout.boxOffset : 0));
            return value;
        }
    }
}
