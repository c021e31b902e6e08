/*
 * Presents an object found by walking the raw heap of a paused process as a read-only object
 * value, driven by the runtime's type layout and type id rather than by a live value. Field
 * enumeration asks the process for the COR_FIELD records of the type id and matches each one by
 * token against the metadata fields of the reified type. Each match is wrapped as a
 * CorHeapFieldReference that shares this role's heap reference, type universe and role factory.
 * Base walks up through parentID and builds another role over the same heap reference. Field
 * access by metadata and method invocation are refused, and property enumeration returns nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;
using JetBrains.UI.Interop;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.Win32.TypeSystem;

namespace Mono.Debugging.Win32.HeapView
{
    public class CorObjectHeapRole : CorHeapRoleBase, IHeapObjectValueRole<ICorValue>, IChildReferencesEnumerator<ICorValue>
    {
        /// <summary>
        /// Sentinel that parent ids and field ids are compared with to mean that no type is
        /// present; it is never assigned.
        /// </summary>
        private static readonly COR_TYPEID EmptyTypeId;
        /// <summary>
        /// Runtime type id of the type this role describes; for a role made by Base it is the
        /// parent's id, not the object's exact type.
        /// </summary>
        private readonly COR_TYPEID myTypeId;

        public CorObjectHeapRole([NotNull] COR_TYPE_LAYOUT corTypeLayout,
                                 COR_TYPEID typeId,
                                 [NotNull] CorReifiedType reifiedType,
                                 [NotNull] CorHeapValueReferenceBase valueReference,
                                 [NotNull] ICorDebugProcess5 corDebugProcess,
                                 [NotNull] IValueFetchOptions creationOptions) : base(reifiedType, valueReference, corDebugProcess, creationOptions)
        {
            CorTypeLayout = corTypeLayout;
            myTypeId = typeId;
        }

        public COR_TYPE_LAYOUT CorTypeLayout { [Pure] get; }

        [Pure]
        public long UniqueId => (long) HeapReference.ExactValueAddress;

        // IObjectValueRole
        [Pure]
        IObjectValueRole IObjectValueRole.Base => Base;

        // IObjectValueRole<ICorValue>
        [Pure]
        public ICorValue GetFieldValue(IMetadataFieldLite metadataField)
        {
            // Direct reads and writes by metadata field are refused; in this class field values
            // are reached only through the references built by GetInstanceFieldReferences.
            throw ValueErrors.ValueError("The heap value is synthetic");
        }

        public void SetFieldValue(IMetadataFieldLite metadataField, ICorValue newValue)
        {
            throw ValueErrors.ValueError("The heap value is synthetic");
        }

        public ICorValue CallInstanceMethod(IValueFetchOptions options, IMetadataMethodLite method, params ICorValue[] arguments)
        {
            throw new Mono.Debugging.Evaluation.EvaluatorException("Invocations are not supported on raw heap values");
        }

        public InstanceMethodInvocationResultReference<ICorValue> GetInstanceMethodInvocationReference(IMetadataMethodLite method, params IValueReference<ICorValue>[] arguments)
        {
            throw new Mono.Debugging.Evaluation.EvaluatorException("Invocations are not supported on raw heap values");
        }

        public IEnumerable<IFieldValueReference<ICorValue>> GetInstanceFieldReferences()
        {
            return GetInstanceFieldReferences(_ => true);
        }

        [NotNull]
        [Pure]
        public IEnumerable<IFieldValueReference<ICorValue>> GetInstanceFieldReferences(
            [NotNull] Func<IMetadataFieldLite, bool> filter
        )
        {
            // Fields are listed only when the reified type's metadata is a class type with a known
            // assembly; otherwise the sequence is empty. Because this is an iterator, nothing
            // below runs until the caller enumerates, not even the native field query.
            if (((JetMetadataTypeLite) ReifiedType.MetadataType).MetadataType is IMetadataClassType type &&
                type.Type.Assembly != null)
            {
                // Metadata fields are indexed by token so that each COR_FIELD, which carries only
                // a token, can be matched with one lookup.
                Dictionary<MetadataToken, IMetadataField> metadataFieldsByToken = type.Type.GetFields().ToDictionary(field => field.Token);
                foreach (var field in GetCorFields())
                    if (field.fieldType != default)
                        if (!field.id.Equals(EmptyTypeId))
                        {
                            var token = field.token;
                            if (metadataFieldsByToken.TryGetValue((MetadataToken) token, out var metadataField))
                            {
                                IMetadataFieldLite litemetadataField = metadataField.ToLite(type);

                                if (filter(litemetadataField))
                                    yield return new CorHeapFieldReference(field, litemetadataField, this, CorDebugProcess, HeapReference.TypeUniverse,
                                        HeapReference.RoleFactory, DebuggerSession);
                            }
                            else
                            {
                                // An unmatched token is not yielded; it is only logged, with the
                                // type resolved from myTypeId, so the caller just sees fewer
                                // fields.
                                HResultsEx.AssertSucceeded(CorDebugProcess.GetTypeForTypeID(myTypeId, out var actualType), $"Failed to fetch actual ICorDebugType for TypeId {myTypeId}");

                                var reifiedType = HeapReference.TypeUniverse.GetReifiedType(actualType);
                                Logger.GetLogger<CorObjectHeapRole>().Warn($"Unable to fetch metadata field for COR_FIELD (offset = {field.offset}, token = {field.token}, type = {field.fieldType}). Parent type is {reifiedType.MetadataType}");
                            }
                        }
            }
        }

        [NotNull]
        [Pure]
        public IEnumerable<COR_FIELD> GetCorFields()
        {
            // The buffer always has at least one slot, so a type that reports zero fields still
            // passes a non-empty array; for example, numFields 0 gives a one-element buffer, and
            // only the first fieldsCountFetched entries are yielded.
            var maxFieldsCount = CorTypeLayout.numFields > 0 ? CorTypeLayout.numFields : 1;
            var corFields = new COR_FIELD[maxFieldsCount];
            HResultsEx.AssertSucceeded(CorDebugProcess.GetTypeFields(myTypeId, maxFieldsCount, corFields, out var fieldsCountFetched),
                "GetTypeFields failed");

            for (int i = 0; i < fieldsCountFetched; i++)
                yield return corFields[i];
        }

        [Pure]
        public COR_FIELD? GetCorField([NotNull] IMetadataFieldLite metadataField)
        {
            // Linear search by token that queries the process again on every call; it returns null
            // when no record carries the field's token.
            return GetCorFields().FirstOrNull(x => (MetadataToken) x.token == metadataField.MetadataToken);
        }

        [NotNull]
        [Pure]
        public IEnumerable<IPropertyValueReference<ICorValue>> GetInstancePropertyReferences()
        {
            // This overload, the filtered overload and ReadAsArrayBlobOf all yield nothing, so
            // callers get empty sequences rather than errors.
            yield break;
        }

        [NotNull]
        [Pure]
        public IEnumerable<IPropertyValueReference<ICorValue>> GetInstancePropertyReferences(
            [NotNull] Func<IMetadataPropertyLite, bool> filter)
        {
            yield break;
        }

        [NotNull]
        [Pure]
        public IEnumerable<IValueReference<ICorValue>> ReadAsArrayBlobOf<T>(IValueFetchOptions options, int countItemsToRead)
            where T : unmanaged
        {
            yield break;
        }

        [CanBeNull]
        public IObjectValueRole<ICorValue> Base
        {
            get
            {
                var parentID = CorTypeLayout.parentID;
                // A parentID equal to EmptyTypeId marks the top of the hierarchy, so Base is null
                // there.
                if (parentID.Equals(EmptyTypeId))
                {
                    return null;
                }

                HResultsEx.AssertSucceeded(CorDebugProcess.GetTypeLayout(parentID, out var baseTypeLayout), "GetTypeLayout failed");
                HResultsEx.AssertSucceeded(CorDebugProcess.GetTypeForTypeID(parentID, out var baseType), "GetTypeLayout failed");

                var baseReifiedType = HeapReference.TypeUniverse.GetReifiedType(baseType);

                // The base view reuses the same heap reference and options, so it reads the same
                // object through the parent's layout; each get makes a new role and queries the
                // process again.
                return new CorObjectHeapRole(baseTypeLayout, parentID, baseReifiedType, HeapReference, CorDebugProcess, CreationOptions);
            }
        }

        public IMetadataTypeLite Type => ReifiedType.MetadataType;

        public IValueReference GetInstanceMethodInvocationReference(IMetadataMethodLite method, params IValueReference[] arguments)
        {
            throw new Mono.Debugging.Evaluation.EvaluatorException("Invocations are not supported on raw heap values");
        }

        IEnumerable<IFieldValueReference> IObjectValueRole.GetInstanceFieldReferences() => GetInstanceFieldReferences();
        IEnumerable<IFieldValueReference> IObjectValueRole.GetInstanceFieldReferences(Func<IMetadataFieldLite, bool> filter) => GetInstanceFieldReferences(filter);
        IEnumerable<IPropertyValueReference> IObjectValueRole.GetInstancePropertyReferences() => GetInstancePropertyReferences();

        IEnumerable<IPropertyValueReference> IObjectValueRole.GetInstancePropertyReferences(Func<IMetadataPropertyLite, bool> filter) => GetInstancePropertyReferences(filter);

        // IChildReferencesEnumerator
        public IEnumerable<IValueReference<ICorValue>> GetChildReferences()
        {
            // Child references are exactly the instance field references, taken with an
            // always-true filter.
            return GetInstanceFieldReferences();
        }
    }
}
