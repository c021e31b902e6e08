/*
 * Common base for stack frames that routes every value query to the values provider the registry
 * selects for the frame. Frame properties are held in a timestamped value computed from the
 * matching properties provider with the current calculation options. SetOptions and
 * ResetProperties drop that value so the next read recomputes it. Extensions are computed once on
 * first access, and the physical adapter is created on first use and then reused.
 */
using System;
using System.Collections.Generic;
using Debugger.Common;
using Debugger.Common.Ranges;
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.Utils;
using JetBrains.Util;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Client.Values;

namespace Mono.Debugging.Backend.CallStacks
{
    public abstract class StackFrameBase<TFrame> : IStackFrame<TFrame>, IStackFrameInternal
    {
        /// <summary>
        /// Shared default used until SetOptions replaces a frame's options.
        /// </summary>
        [NotNull]
        public static readonly FramePropertiesCalculationOptions DefaultFrameCalculationOptions =
            new FramePropertiesCalculationOptions (SymbolsSourceType.Default);

        [NotNull]
        private readonly TimestampedValue<IStackFrameProperties> myStackFrameProperties;

        [NotNull]
        private readonly Lazy<IEnumerable<IStackFrameExtension>> myStackFrameExtensions;

        [CanBeNull]
        private IFramePhysicalAdapter myPhysicalAdapter;

        protected StackFrameBase(int index, [NotNull] IStackFrameServicesFacade<TFrame> frameServices)
        {
            FrameServices = frameServices;
            Index = index;
            // The factory reads FrameCalculationOptions each time it runs, so a recomputation
            // after SetOptions uses the new options.
            myStackFrameProperties = FrameServices.Session.CreateTimestampedValue(() =>
                                       FrameServices
                                         .FramePropertiesProviders
                                         .GetPropertiesProvider (this)
                                         .GetFrameProperties (this, FrameCalculationOptions));

            // Extensions come from the selected properties provider only if it also implements
            // IStackFrameExtensionProvider; otherwise the list is empty.
            myStackFrameExtensions = Lazy.Of(() =>
            {
                var stackFrameExtensionProvider = FrameServices.FramePropertiesProviders.GetPropertiesProvider (this) as IStackFrameExtensionProvider<TFrame>;
                return stackFrameExtensionProvider == null ? EmptyArray<IStackFrameExtension>.Instance : stackFrameExtensionProvider.GetFrameExtensions (this);
            }, false);
        }

        protected IStackFrameServicesFacade<TFrame> FrameServices { get; }

        [NotNull]
        public FramePropertiesCalculationOptions FrameCalculationOptions { get; private set; } = DefaultFrameCalculationOptions;

        public abstract ICallStack CallStack { get; }

        public abstract TFrame Frame { get; }

        public abstract IStackFrame CallerFrame { get; }

        public int Index { get; }

        public IStackFrameProperties Properties => myStackFrameProperties.Value;

        [NotNull]
        public IEnumerable<IStackFrameExtension> Extensions => myStackFrameExtensions.Value;

        public IDebuggerSession DebuggerSession => FrameServices.Session;

        public IModuleInfo ModuleInfo => PhysicalAdapter.ModuleInfo;

        /// <summary>
        /// Created by the factory on first access and kept in the field for later reads.
        /// </summary>
        public IFramePhysicalAdapter PhysicalAdapter => myPhysicalAdapter ?? (myPhysicalAdapter = FrameServices.PhysicalAdapterFactory.CreateAdapter (this));

        /// <summary>
        /// The values provider is looked up again on every call, so each query uses whatever
        /// provider the registry selects for the frame at that moment.
        /// </summary>
        public IEnumerable<IValue> GetArguments2 (IValueFetchOptions options) => FrameServices.ValuesProviders.GetValuesProvider(this).GetArguments2(this, options);

        public IEnumerable<IValueEntity> GetExtraValues()
        {
            return FrameServices.ValuesProviders.GetValuesProvider(this).GetExtraFrameValues(this);
        }

        public IValue EvaluateExpression (string expression, IEvaluationOptions options) => FrameServices.ValuesProviders.GetValuesProvider(this).EvaluateExpression(this, expression, options);

        public IValue GetActiveException (IValueFetchOptions options) => FrameServices.ValuesProviders.GetValuesProvider(this).GetActiveException(this, options);

        public IValue GetThis (IPresentationOptions options) => FrameServices.ValuesProviders.GetValuesProvider(this).GetThis(this, options);

        public IEnumerable<IValue> GetLocalVariables2 (IPresentationOptions options) => FrameServices.ValuesProviders.GetValuesProvider(this).GetLocalVariables2(this, options);

        public void ResetProperties () => myStackFrameProperties.Reset();

        /// <summary>
        /// The options are stored before the reset, so the recomputed properties see them.
        /// </summary>
        public void SetOptions (FramePropertiesCalculationOptions options)
        {
            FrameCalculationOptions = options;
            myStackFrameProperties.Reset();
        }

        /// <summary>
        /// For index 3 this prints [StackFrame: Index = 3].
        /// </summary>
        public override string ToString () => string.Format ("[StackFrame: {0} = {1}]", "Index", Index);

        /// <summary>
        /// Unlike Properties, the range is not cached and is recomputed from the properties
        /// provider on every call.
        /// </summary>
        public PositionSpan? GetFrameRange () => FrameServices.FramePropertiesProviders.GetPropertiesProvider(this).GetFrameRange(this, FrameCalculationOptions);

        [CanBeNull]
        public IDebuggerHierarchyObject Parent => null;

        [CanBeNull]
        public IPersistentTag Tag 
        {
            get
            {
                // A frame whose adapter has no method gets no tag.
                var frameMethod = PhysicalAdapter.Method;
                return frameMethod == null ? null : new SimpleTextTag(frameMethod.GetTag());
            }
        }
    }
}
