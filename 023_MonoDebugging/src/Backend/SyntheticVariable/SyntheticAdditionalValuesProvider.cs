/*
 * Supplies extra entries for a frame's locals view. The first entry is named by the result key and
 * shows the last immediate evaluation, taken from the evaluate result holder. After it comes one
 * group holding the manager's synthetic variables for the frame's app domain. Each value is
 * wrapped in chained bound references (name, origin kind, type, frame) before it becomes a value.
 * Native frames get no entries.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Metadata.Utils;
using Mono.Debugging.Backend.EvaluateResultValueTracker;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.SyntheticVariable
{
    /// <summary>
    /// The constructor is protected, so instances come only from subclasses that fix TValue.
    /// </summary>
    public class SyntheticAdditionalValuesProvider<TValue> : IAdditionalValuesProvider where TValue : class 
    {
        private readonly IValueServicesFacade<TValue> myValueServicesFacade;
        private readonly SyntheticVariableManager<TValue> mySyntheticVariableManager;
        private readonly IEvaluateResultHolder<TValue> myEvaluateResultHolder;

        protected SyntheticAdditionalValuesProvider(
            IValueServicesFacade<TValue> valueServicesFacade,
            SyntheticVariableManager<TValue> syntheticVariableManager,
            IEvaluateResultHolder<TValue> evaluateResultHolder)
        {
            myValueServicesFacade = valueServicesFacade;
            mySyntheticVariableManager = syntheticVariableManager;
            myEvaluateResultHolder = evaluateResultHolder;
        }

        public IEnumerable<IValueEntity> GetAdditionalLocals(IStackFrame frame)
        {
            // Native frames get neither the result entry nor the synthetics group.
            if (frame.Properties.FrameKind == StackFrameKind.NativeFrame)
            {
                yield break;
            }

            /*Eval result valuable when there was an exception during immediate evaluation */
            var eval = myEvaluateResultHolder.ExceptionEvalResult;
            // A stored exception result takes priority, and the success result is read only when
            // there is no exception.
            var evalException = eval.HasValue ? eval.GetValueOrDefault().EvalException : null;
            if (evalException != null)
            {
                // For an evaluator exception flagged Refresh, the holder's stored value is shown
                // under the result key and marked as a synthetic variable, not replaced by a stub.
                if (evalException is EvaluatorException evaluatorException
                    && evaluatorException.PresentationFlags.HasFlag(PresentationFlags.Refresh))
                {
                    var boundValueReference = myEvaluateResultHolder.Value.ValueReference
                        .ToNameBound(SyntheticVariableManager<TValue>.ResultKey)
                        .ValueOriginKindBound(ValueOriginKind.SyntheticVariable);
                    yield return boundValueReference.ToValue(myValueServicesFacade);
                }
                else
                {
                    // Any other exception is shown as a stub value under the result key in this
                    // frame.
                    yield return myValueServicesFacade.ValueRenderers.GetValueStubForException(
                        evalException,
                        SyntheticVariableManager<TValue>.ResultKey,
                        frame);
                }
            }
            else
            {
                /* Eval result valuable when there was a successful immediate evaluation */
                var sucessEval = myEvaluateResultHolder.SuccessEvalResult;
                if (sucessEval.HasValue)
                {
                    var evalResult = sucessEval.GetValueOrDefault();
                    // A void result that created exactly one synthetic shows that synthetic as the
                    // result, matching the single-synthetic case in ImmediateFormatter.
                    if ((evalResult.EvalSuccessType.IsVoid()
                         || evalResult.TypeLite.IsVoid())
                        && myEvaluateResultHolder.CreatedSyntheticVariablesCountWithinCall == 1)
                    {
                        // Last throws if the frame's app domain holds no synthetic, so this branch
                        // relies on the new synthetic being in that domain.
                        var lastValue = mySyntheticVariableManager
                            .GetAll(frame).Last();

                        yield return lastValue.ToFrameBound(frame).ToNameBound(SyntheticVariableManager<TValue>.ResultKey)
                            .ToValue(myValueServicesFacade);
                    }
                    else
                    {
                        // Otherwise the stored value is named, marked as synthetic, and given the
                        // result's TypeLite as its declared type.
                        var boundValueReference = myEvaluateResultHolder.Value.ValueReference
                            .ToNameBound(SyntheticVariableManager<TValue>.ResultKey)
                            .ValueOriginKindBound(ValueOriginKind.SyntheticVariable)
                            .ToTypeBound(evalResult.TypeLite);

                        yield return boundValueReference.ToValue(myValueServicesFacade);
                    }
                }
            }

            // When the holder has neither result, no result entry is produced and only this group
            // can appear. ToList avoids querying twice, and the group is emitted only when it is
            // not empty.
            var createdSynthetics = mySyntheticVariableManager.GetAll(frame).ToList();
            if (createdSynthetics.Any())
            {
                var syntheticValues = createdSynthetics.Select(x => x.ToFrameBound(frame).ToValue(myValueServicesFacade));
                yield return new SyntheticVariableGroup(syntheticValues);
            }
        }
    }
}
