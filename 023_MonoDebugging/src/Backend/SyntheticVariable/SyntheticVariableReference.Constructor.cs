using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.SyntheticVariable
{
    public partial class SyntheticVariableReference<TValue>
    {
        /// <summary>
        /// A debugger variable holding the value under its label, with its type in both forms and
        /// the domain it was made in.
        /// </summary>
        public SyntheticVariableReference(TValue handleValue,
            string label,
            IValueRoleFactory<TValue> roleFactory,
            IMetadataType metadataType,
            IMetadataTypeLite declaredType,
            ulong appDomainId)
        {
            myHandleValue = handleValue;
            Label = label;
            RoleFactory = roleFactory;
            MetadataType = metadataType;
            DeclaredType = declaredType;
            AppDomainId = appDomainId;
            OriginKind = ValueOriginKind.SyntheticVariable;
            DefaultFlags = ValueFlags.None;
        }
    }
}
