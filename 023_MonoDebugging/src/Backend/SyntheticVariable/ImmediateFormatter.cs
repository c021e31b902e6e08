/*
 * Turns an immediate-window evaluation into text. Format records the synthetic variable names in
 * the runtime object manager before and after the value is rendered, and counts the names that
 * appeared in between. It reports that count to the session's result tracker. It then shows the
 * value itself, the one new synthetic, or a message with the count. ImmediateFormat prints a value
 * and one level of children as indented "key: value" lines, and AddBracketsIfNeeded quotes strings
 * and wraps composite values in braces. myAlreadyCreated keeps its names across calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using JetBrains.Diagnostics;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.API.Formatting;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Backend.SyntheticVariable
{
    [DebuggerSessionComponent]
    public class ImmediateFormatter : IImmediateFormatter
    {
        public const string VoidResultPresentation = "...";
        public const string LastElementOfCollapsedSequence = "...";
        private const string Intent = "  ";
        private readonly ILogger myLogger;
        private readonly IDebuggerRuntimeObjectManager myManager;
        /// <summary>
        /// Names already counted as new by an earlier Format call on this instance; they are
        /// excluded from later counts.
        /// </summary>
        private readonly HashSet<string> myAlreadyCreated = new HashSet<string>();

        public ImmediateFormatter(IDebuggerRuntimeObjectManager runtimeObjectManager)
        {
            myManager = runtimeObjectManager;
            myLogger = Logger.GetLogger<ImmediateFormatter>();
        }

        public string Format(IValue value,
            IStackFrame stackFrame,
            IPresentationOptions options, CancellationToken cancellationToken, out bool error, out int newSyntheticsCount)
        {
            // String values are shown in full rather than shortened.
            options = options.WithOverridden(x => x.EllipsizeStrings = false);

            // Snapshot taken before GetValuePresentation, so names added to the list while the
            // value is rendered count as created by this evaluation.
            var evaluatedSyntheticNames = myManager.DebuggerRuntimeObjects.Select(x => x.VariableName).ToArray();
            var evaluationResult = value.GetValuePresentation(options, cancellationToken);
            // Example: before {a}, after {a, b, c}, with b already in myAlreadyCreated, gives {c}
            // and a count of 1.
            var newSyntheticNames = myManager.DebuggerRuntimeObjects
                .Select(x => x.VariableName).ToArray()
                .Except(evaluatedSyntheticNames)
                .Except(myAlreadyCreated)
                .ToArray();

            newSyntheticsCount = newSyntheticNames.Length;
            myAlreadyCreated.UnionWith(newSyntheticNames);

            stackFrame.DebuggerSession.ImmediateEvaluationResultTracker
                .Track(stackFrame, value, newSyntheticNames.Length, options);

            var immediateFormatterOptions = options.WithOverridden(x => x.StopOnBreakpoints = false);
            // A non-void result is always shown as itself, however many synthetics it created.
            if (!evaluationResult.Flags.HasFlag(ValueFlags.IsVoid))
            {
                return ImmediateFormat(value, evaluationResult, immediateFormatterOptions, cancellationToken, out error);
            }

            // Void result: with no new synthetic, the void value is formatted (usually "...");
            // with exactly one, that synthetic is evaluated by name and shown; with more, only
            // their number is shown.
            switch (newSyntheticNames.Length)
            {
                case 0:
                    return ImmediateFormat(value, evaluationResult, options, cancellationToken, out error);
                case 1:
                    // Takes the name from the last entry of the manager's list rather than from
                    // newSyntheticNames.
                    var lastCreatedSyntheticName = myManager.DebuggerRuntimeObjects.Last().VariableName;
                    value = stackFrame.EvaluateExpression(lastCreatedSyntheticName);
                    evaluationResult = value.GetValuePresentation(options, cancellationToken);
                    return ImmediateFormat(value, evaluationResult, immediateFormatterOptions, cancellationToken, out error);
                default:
                    error = false;
                    return $"{newSyntheticNames.Length} synthetic variables were created";
            }
        }

        /// <summary>
        /// Sets error when the presentation failed and returns its DisplayValue as the message.
        /// Otherwise it returns one line for leaves, enums, void results and refreshable values,
        /// and a header line plus indented child lines for composite values.
        /// </summary>
        private string ImmediateFormat(IValue value, IValuePresentation valuePresentation, IPresentationOptions presentationOptions, CancellationToken cancellationToken, out bool error)
        {
            // Refresh is masked out, so Success|Refresh passes this check, while any other bit
            // besides Success counts as an error.
            if ((valuePresentation.PresentationFlags & ~PresentationFlags.Refresh) != PresentationFlags.Success)
            {
                error = true;
                return valuePresentation.DisplayValue;
            }
            error = false;

            // A successful but refreshable value is shown as its raw DisplayValue, without
            // brackets or children.
            if (valuePresentation.PresentationFlags.HasFlag(PresentationFlags.Refresh))
            {
                return valuePresentation.DisplayValue;
            }

            if (valuePresentation.Type.IsVoid())
            {
                return VoidResultPresentation;
            }

            Assertion.NotNull(valuePresentation.Type, "valuePresentation.Type");
            var hasChildren = !valuePresentation.Flags.HasFlag(ValueFlags.NoChildren);
            var isEnumeration = (valuePresentation.Flags & ValueFlags.IsEnum) != 0;
            // Values without children, and enums, fit on one line.
            if (!hasChildren
                || isEnumeration)
            {
                return AddBracketsIfNeeded(valuePresentation);
            }

            // Children are fetched with a fresh token, so the caller's cancellation does not stop
            // this fetch.
            var children = value.GetChildren(presentationOptions, new CancellationToken());
            var result = new StringBuilder();
            result.Append(AddBracketsIfNeeded(valuePresentation));

            // Child groups with these display names are skipped and not printed.
            var bannedNames = new[] {"Non-public members", "Static members", "Results", "Raw View"};
            foreach (var child in children)
            {
                // The first array group prints its elements and ends the loop, so any later
                // children are not printed.
                if (child is ArrayValueGroup simpleEntityGroup)
                {
                    WriteArrayLikeObject(presentationOptions, cancellationToken, simpleEntityGroup, result);
                    break;
                }

                if (bannedNames.Contains(child.SimpleName) == false)
                {
                    // A child that throws while being printed is logged and skipped, so the
                    // remaining children still print.
                    try
                    {
                        PrintKeyValue(result, child, presentationOptions, cancellationToken);
                    }
                    catch (Exception e)
                    {
                        myLogger.LogException(LoggingLevel.ERROR, e, ExceptionOrigin.Algorithmic, $"Exception during processing {child.SimpleName} child. ");
                    }
                }
            }

            return result.ToString();
        }

        /// <param name="simpleEntityGroup">Array-like object (list of something, tuple, etc)</param>
        private void WriteArrayLikeObject(IPresentationOptions presentationOptions,
            CancellationToken cancellationToken,
            SimpleEntityGroup simpleEntityGroup,
            StringBuilder stringBuilder)
        {
            // While the first child is itself a group, the list is replaced by that group's
            // children. Only that innermost first group is printed, and its sibling groups are
            // dropped.
            IValueEntity[] children = simpleEntityGroup.GetChildren(presentationOptions, new CancellationToken()).ToArray();
            while (children.FirstOrDefault() is SimpleEntityGroup childGroup)
            {
                children = childGroup.GetChildren(presentationOptions, new CancellationToken()).ToArray();
            }

            foreach (var child in children)
            {
                PrintKeyValue(stringBuilder, child, presentationOptions, cancellationToken);
            }

            // A final indented "..." line is always appended, even when every element was printed.
            stringBuilder.Append("\n");
            stringBuilder.Append($"{Intent}{LastElementOfCollapsedSequence}");
        }

        /// <summary>
        /// Each entry starts on a new line, indented by two spaces, as "name: value", with the
        /// value bracketed by AddBracketsIfNeeded.
        /// </summary>
        private void PrintKeyValue(StringBuilder stringBuilder, IValueEntity child,
            IPresentationOptions presentationOptions, CancellationToken cancellationToken)
        {
            IValueKeyPresentation keyPresentation = child.GetKeyPresentation(presentationOptions, cancellationToken);
            IValuePresentation valuePresentation = child.GetValuePresentation(presentationOptions, cancellationToken);

            stringBuilder.AppendLine("");
            stringBuilder.Append($"{Intent}{keyPresentation.KeyName}: {AddBracketsIfNeeded(valuePresentation)}");
        }

        /// <summary>
        /// Nulls, enums and failed presentations keep their raw text. Strings are quoted, so "abc"
        /// becomes "\"abc\"". Simple primitive, decimal and enum types stay raw. Any other value X
        /// becomes "{X}".
        /// </summary>
        private string AddBracketsIfNeeded(IValuePresentation valuePresentation)
        {
            var noBracketFlags = ValueFlags.IsNull | ValueFlags.IsEnum;
            if (((valuePresentation.Flags & noBracketFlags) != 0)
                || (valuePresentation.PresentationFlags & ~PresentationFlags.Refresh) != PresentationFlags.Success)
            {
                return valuePresentation.DisplayValue;
            }

            if ((valuePresentation.Flags & ValueFlags.IsString) != 0)
            {
                return $"\"{valuePresentation.DisplayValue}\"";
            }

            IMetadataTypeLite presentationDisplayType = valuePresentation.Type.NotNull("valuePresentation.Type");
            if (presentationDisplayType.GetMetadataElementType().IsSimplePrimitive()
                || presentationDisplayType.IsDecimal()
                || presentationDisplayType.IsEnum)
            {
                return valuePresentation.DisplayValue;
            }

            // The tripled braces in the interpolated string yield literal braces around the value.
            return $"{{{valuePresentation.DisplayValue}}}";
        }
    }
}
