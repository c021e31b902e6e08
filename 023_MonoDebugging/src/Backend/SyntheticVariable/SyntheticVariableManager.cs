using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Collections.Viewable;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Backend.EvaluateResultValueTracker;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using Mono.Debugging.Evaluation.NewGen.Compilation;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.API.Formatting;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.Resources;

namespace Mono.Debugging.Backend.SyntheticVariable
{
    /// <summary>
    /// Keeps the session's synthetic variables by unique name in SyntheticsMap, each tagged with
    /// the app domain of the frame where it was added. Each name and its C#-formatted type are
    /// mirrored into the observable DebuggerRuntimeObjects list, which the immediate formatter
    /// compares before and after an evaluation. Looking up the result key falls back to the
    /// holder's last immediate evaluation. A success becomes a new reference, and an exception
    /// thrown by the evaluator is converted by the subclass. That same fallback entry is placed
    /// first in the alias info built for Roslyn.
    /// </summary>
    public abstract class SyntheticVariableManager<TValue> : ISyntheticInfoProvider<TValue>, IDebuggerRuntimeObjectManager where TValue: class
    {
        public static string ResultKey => Strings.SyntheticVariableManager_ResultKey_;

        protected readonly IValueRoleFactory<TValue> ValueRoleFactory;
        protected readonly IEvaluateResultHolder<TValue> EvaluateResultHolder;

        /// <summary>
        /// Only variables whose AppDomainId equals the frame's app domain id are returned.
        /// </summary>
        public IEnumerable<IImmediateSyntheticVariable<TValue>> GetAll(IStackFrame stackFrame)
        {
            return SyntheticsMap.Values.Where(x => x.AppDomainId == stackFrame.GetAppDomainId());
        }

        /// <summary>
        /// Subclasses return false when the thrown exception cannot be exposed as a synthetic
        /// variable.
        /// </summary>
        protected abstract bool TryGetSyntheticFromEvalException(
            EvaluatorExceptionThrownException<TValue> evalException,
            out IImmediateSyntheticVariable<TValue> result);

        /// <summary>
        /// Keyed by variable name, which is unique across all app domains.
        /// </summary>
        protected Dictionary<string, IImmediateSyntheticVariable<TValue>> SyntheticsMap = new Dictionary<string, IImmediateSyntheticVariable<TValue>>();

        /// <summary>
        /// Holds one entry per name; SaveMetadata replaces existing entries in place.
        /// </summary>
        public IViewableList<DebuggerRuntimeObject> DebuggerRuntimeObjects { get; } = new ViewableList<DebuggerRuntimeObject>();

        protected SyntheticVariableManager(
            IValueRoleFactory<TValue> valueRoleFactory,
            IEvaluateResultHolder<TValue> evaluateResultHolder)
        {
            ValueRoleFactory = valueRoleFactory;
            EvaluateResultHolder = evaluateResultHolder;
        }

        /// <summary>
        /// A duplicate name throws EvaluatorException, even when the existing entry belongs to
        /// another app domain. The list entry is written only after the map insert succeeds.
        /// </summary>
        public void Add(TValue created, IMetadataType metadataClassType, string name, IStackFrame stackFrame)
        {
            if (SyntheticsMap.ContainsKey(name))
            {
                throw new EvaluatorException($"Synthetic with name \"{name}\" is already added");
            }

            SyntheticsMap.Add(
                name,
                new SyntheticVariableReference<TValue>(
                    created,
                    name,
                    ValueRoleFactory,
                    metadataClassType,
                    stackFrame.GetAppDomainId()));
            SaveMetadata(name, JetMetadataToLite.ToLite(metadataClassType));
        }

        /// <summary>
        /// An unknown name throws ArgumentException. A type change goes through SetValueWithType,
        /// which rejects types not derived from the current one. SaveMetadata is not called, so the
        /// type text in DebuggerRuntimeObjects stays as written by Add.
        /// </summary>
        public void Update(string name, TValue created, IMetadataType metadataClassType, IValueFetchOptions valueFetchOptions)
        {
            if (!SyntheticsMap.TryGetValue(name, out var result))
            {
                throw new ArgumentException($"Synthetic with name \"{name}\" doesn't exists");
            }

            result.SetValueWithType(metadataClassType, created, valueFetchOptions);
        }

        /// <summary>
        /// A stored entry named by the result key wins. The fallback runs only when the map lacks
        /// the name, and it builds a new reference on each call.
        /// </summary>
        public bool TryGet(string name, out IImmediateSyntheticVariable<TValue> value)
        {
            var hasValue = SyntheticsMap.TryGetValue(name, out value);
            if (!hasValue && name == ResultKey)
            {
                var result = TryGetIImmediateSyntheticVariableFromImmediateEvalResult();
                if (result != null)
                {
                    value = result;
                    return true;
                }
            }

            return hasValue;
        }

        /// <summary>
        /// A success result is checked before an exception, and the domain id comes from the holder
        /// rather than from any frame.
        /// </summary>
        private IImmediateSyntheticVariable<TValue> TryGetIImmediateSyntheticVariableFromImmediateEvalResult()
        {
            var immediateEvalResult = EvaluateResultHolder.SuccessEvalResult;
            if (immediateEvalResult.HasValue)
            {
                var evalResult = immediateEvalResult.GetValueOrDefault();
                return new SyntheticVariableReference<TValue>(
                    evalResult.EvalSuccessValue,
                    ResultKey,
                    ValueRoleFactory,
                    evalResult.EvalSuccessType,
                    evalResult.TypeLite,
                    EvaluateResultHolder.DomainId);
            }

            var immediateEvalException = EvaluateResultHolder.ExceptionEvalResult;
            // Only EvaluatorExceptionThrownException<TValue> is considered; any other exception
            // type gives null.
            var evalException = (immediateEvalException.HasValue ? immediateEvalException.GetValueOrDefault().EvalException : null) as EvaluatorExceptionThrownException<TValue>;
            if (evalException != null && TryGetSyntheticFromEvalException(evalException, out var synthetic))
            {
                return synthetic;
            }

            return null;
        }

        /// <summary>
        /// Synthetics are filtered by the frame's app domain, but the fallback result entry is
        /// prepended without that filter.
        /// </summary>
        public IEnumerable<ImmediateSyntheticObject> GetInfoForRoslynAliases(IStackFrame stackFrame)
        {
            var domainId = stackFrame.GetAppDomainId();
            var syntheticInfo = SyntheticsMap.Values.Where(x => x.AppDomainId == domainId);

            var result = TryGetIImmediateSyntheticVariableFromImmediateEvalResult();
            if (result != null)
            {
                syntheticInfo = syntheticInfo.Prepend(result);
            }

            return syntheticInfo.Select(x => new ImmediateSyntheticObject(x.Label, x.Label, x.MetadataType)).ToArray();
        }

        /// <summary>
        /// Type names are formatted fully qualified, without assembly qualification and without C#
        /// keyword aliases.
        /// </summary>
        private static readonly TypeFormattingOptions ourMetadataTypeFormattingOptions = new TypeFormattingOptions
        {
            AssemblyQualification = false,
            FullyQualifiedNames = true,
            UseTypeAliases = false
        };

        /// <summary>
        /// A linear search by name keeps one entry per variable. An existing entry is replaced at
        /// its position, and a new name is appended at the end.
        /// </summary>
        public void SaveMetadata(string name, IMetadataTypeLite metadataType)
        {
            var type = metadataType.FormatCSharp(ourMetadataTypeFormattingOptions);
            var result = new DebuggerRuntimeObject(type, name);

            for (int i = 0; i < DebuggerRuntimeObjects.Count; ++i)
            {
                if (name == DebuggerRuntimeObjects[i].VariableName)
                {
                    DebuggerRuntimeObjects[i] = result;
                    return;
                }
            }

            DebuggerRuntimeObjects.Add(result);
        }
    }
}
