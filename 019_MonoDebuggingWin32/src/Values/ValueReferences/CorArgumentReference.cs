/*
 * Supplies the name, declared type, origin and flags of one method argument in an IL stack frame.
 * Reading, caching and writing the argument are left to the base class, which fetches it from the
 * frame by ArgumentIndex.
 */
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Reader.Impl;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using System;
using System.Collections.Generic;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.Win32.Frames;

namespace Mono.Debugging.Win32.Values.ValueReferences
{
  internal class CorArgumentReference : CorArgumentReferenceBase
  {
    private readonly IMetadataParameter myMetadataParameter;
    /// <summary>
    /// Maps the method's generic type parameters to this frame's concrete types, so DeclaredType
    /// reports, for example, int rather than T for a parameter declared as T.
    /// </summary>
    private readonly IDictionary<IMetadataTypeParameter, IMetadataType> myFrameSubstitution;

    public CorArgumentReference(IStackFrame<ICorFrame> frame, IMetadataParameter metadataParameter, IDictionary<IMetadataTypeParameter, IMetadataType> frameSubstitution, 
                                int argumentIndex, IValueRoleFactory<ICorValue> roleFactory) : base(frame, roleFactory)
    {
      myMetadataParameter = metadataParameter;
      myFrameSubstitution = frameSubstitution;
      ArgumentIndex = argumentIndex;
    }

    /// <summary>
    /// The base class passes this index to ICorIlFrame.GetArgument; it is stored as given, not
    /// derived from the metadata parameter.
    /// </summary>
    protected override int ArgumentIndex { get; }
    public override string DefaultName => myMetadataParameter.Name;
    public override IMetadataTypeLite? DeclaredType => myMetadataParameter.Type.SubstituteGenericArguments(myFrameSubstitution).ToLite();
    public override ValueOriginKind OriginKind => ValueOriginKind.Argument;
    /// <summary>
    /// Marks the value as settable, which matches the base class, whose IsWriteable is true and
    /// whose SetValue copies into the live argument.
    /// </summary>
    public override ValueFlags DefaultFlags => ValueFlags.CanSetValue;
  }
}
