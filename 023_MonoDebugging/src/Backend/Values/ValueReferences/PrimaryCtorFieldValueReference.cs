/*
 * Shows a compiler-generated field that backs a primary-constructor parameter as if it were the
 * parameter itself. It reuses field reading and writing from InstanceFieldValueReference, but
 * names it after the parameter extracted from the field name, reports it as a local variable, and
 * implements the marker interface that makes IgnoreDotnetVisibilityAttributes true.
 */
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Client.Values.Render.Optimizations;
using Mono.Debugging.Evaluation;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Backend.Values.ValueReferences
{
  public class PrimaryCtorFieldValueReference<TValue> : InstanceFieldValueReference<TValue>,
    IIgnoreDotnetCompilerVisibilityAttributes
    where TValue : class
  {
    public PrimaryCtorFieldValueReference(IValueRoleFactory<TValue> roleFactory, IValueReference<TValue> thisObject,
      IMetadataFieldLite metadataField)
      : base(
        roleFactory, thisObject,
        metadataField)
    {
      // The extracted parameter name replaces the compiler field name as the displayed name.
      DotNetCompilerNamingUtil.TryExtractPrimaryCtorFieldName(Field.Name, out var primaryCtorParameterName);
      DefaultName = primaryCtorParameterName;
    }

    public override ValueOriginKind OriginKind => ValueOriginKind.LocalVariable;

    /// <summary>
    /// Replaces the field's flags entirely, keeping only pinning and dropping data-breakpoint
    /// support.
    /// </summary>
    public override ValueFlags DefaultFlags => ValueFlags.PinnableToTop;

    public override string DefaultName { get; }
  }
}
