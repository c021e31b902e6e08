/*
 * A mutable holder for one synthetic variable. It keeps the handle value, the label, the full
 * metadata type, the declared lite type and the app domain id. GetValue returns the stored handle
 * without fetching anything, and the reference has no parent. SetValueWithType replaces the type
 * and the value together, and only with a type that the current MetadataType is a base of.
 */
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.SyntheticVariable
{
    public partial class SyntheticVariableReference<TValue> : IImmediateSyntheticVariable<TValue> where TValue : class
    {
        [NotNull]
        public IValueRoleFactory<TValue> RoleFactory { get; }

        [CanBeNull]
        public IDebuggerHierarchyObject Parent => null;

        public IMetadataTypeLite DeclaredType { get; }

        /// <summary>
        /// The default name is always the label.
        /// </summary>
        public string DefaultName => Label;

        /// <summary>
        /// Converts the metadata type to its lite form and passes both forms on to the other
        /// constructor.
        /// </summary>
        public SyntheticVariableReference(TValue handleValue,
            string label,
            IValueRoleFactory<TValue> roleFactory,
            IMetadataType metadataType, 
            ulong addDomainId) : 
            this(handleValue, label, roleFactory, metadataType, MetadataLite.JetMetadataLite.JetMetadataToLite.ToLite(metadataType), addDomainId)
        {
        }

        public IValueRole GetPrimaryRole(IValueFetchOptions options)
        {
            return RoleFactory.GetPrimaryRole(this, options);
        }

        private TValue myHandleValue;

        /// <summary>
        /// The options are ignored, and the last handle set is returned as is.
        /// </summary>
        public TValue GetValue(IValueFetchOptions options)
        {
            return myHandleValue;
        }

        public bool IsWriteable => true;

        /// <summary>
        /// Throws ArgumentException, with "metadataType" as the message, unless
        /// MetadataType.IsBaseOf holds for the new type. The type is replaced first and then the
        /// value.
        /// </summary>
        public void SetValueWithType(IMetadataType metadataType, TValue value, IValueFetchOptions valueFetchOptions)
        {
            if (!MetadataType.IsBaseOf(metadataType))
                throw new System.ArgumentException(nameof(metadataType));
            
            MetadataType = metadataType;
            SetValue(value, valueFetchOptions);
        }

        /// <summary>
        /// Changes only the handle; neither MetadataType nor DeclaredType is updated here.
        /// </summary>
        public void SetValue(TValue value, IValueFetchOptions options)
        {
            myHandleValue = value;
        }
        
        public ValueOriginKind OriginKind { get; }
        public ValueFlags DefaultFlags { get; }

        [CanBeNull]
        public IStackFrame OriginatingFrame { get; }

        public string Label { get; }
        public IMetadataType MetadataType { get; private set; }
        /// <summary>
        /// SyntheticVariableManager uses this id to keep each variable to its own app domain.
        /// </summary>
        public ulong AppDomainId { get; }
    }
}
