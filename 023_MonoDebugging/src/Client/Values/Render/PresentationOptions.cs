/*
 * Holds presentation settings as plain mutable auto-properties with no fallback logic, and exposes
 * a Default preset built with an object initializer. An instance can be the root parent of
 * OverridingPresentationOptions, whose unset settings read straight from it.
 */
using System.Collections.Generic;
using JetBrains.Util;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.MetadataLite.API.Formatting;

namespace Mono.Debugging.Client.Values.Render
{
  public class PresentationOptions : IMutablePresentationOptions
  {
    /// <summary>
    /// These are fixed labels for member groups. As const strings, their values are compiled into
    /// any assembly that uses them, so changing one means rebuilding those callers.
    /// </summary>
    public const string NonPublicMembersGroupName = "Non-public members";
    public const string StaticMembersGroupName = "Static members";
    public const string EnumerableResultsGroupName = "Results";
    public const string RawViewGroupName = "Raw View";
    public const string TypeVariablesGroup = "Type variables";

    public bool AllowTargetInvoke { get; set; }
    public int EvaluationTimeout { get; set; }
    public bool AllowCrossThreadDependency { get; set; }
    public bool StopOnBreakpoints { get; set; }

    public bool TryInterpret { get; set; }
    /// <summary>
    /// OverridingPresentationOptions has no matching property, so this cannot be overridden through
    /// that wrapper.
    /// </summary>
    public bool HookMethodsWeCanInterpret { get; set; }
    public bool AllowDisabledMethodsInvoke { get; set; }
    public bool AllowCachingCompilationResult { get; set; }
    public bool AllowNseSpecifier { get; set; }

    /// <summary>
    /// Starts as a shared empty read-only dictionary, so readers get an empty map rather than null.
    /// FormatSpecifiers and AdditionalPinnedMembers have no initializer and start as null.
    /// </summary>
    public IReadOnlyDictionary<string, string> NameAliases { get; set; } = EmptyDictionary<string, string>.InstanceReadOnly;
    public IInterpreterOptions InterpreterOptions { get; set; }
    public bool InterpretAutoProperties { get; set; }

    public ISet<string> FormatSpecifiers { get; set; }
    public bool AllowPinToTop { get; set; }
    public ISet<string> AdditionalPinnedMembers { get; set; }
    public int PinToTopMaxRecursionLevel { get; set; }

    public IntegerDisplayFormat IntegerDisplayFormat { get; set; }
    public bool AllowStringConversionForObjects { get; set; }
    public bool AllowDebuggerDisplayEvaluation { get; set; }
    public bool EllipsizeStrings { get; set; }
    public int EllipsizedLength { get; set; }
    public bool EscapeStrings { get; set; }
    public bool WrapObjectPresentationWithBraces { get; set; }
    public bool ShowCompilerGeneratedMembers { get; set; }
    /// <summary>
    /// Get-only with no initializer and no constructor, so it is false on every instance, Default
    /// included.
    /// </summary>
    public bool ShowTypeVariables { get; }
    public bool PresentDisabledMethodWithTitle { get; set; }
    public bool GroupPrivateMembers { get; set; }

    public bool EvaluateDebuggerTypeProxy { get; set; }
    public bool PublicMembers { get; set; }
    public bool NonPublicMembers { get; set; }
    public bool FlattenHierarchy { get; set; }
    public bool StaticMembers { get; set; }

    public bool ClusterArrays { get; set; }
    public bool EnumerableResults { get; set; }
    public bool RawNodeForDebuggerBrowsableValues { get; set; }
    public bool IgnoreBrowsableAttribute { get; set; }

    public bool FullyQualifiedNames { get; set; }
    public bool AssemblyQualification { get; set; }
    public bool UseTypeAliases { get; set; }

    /// <summary>
    /// One shared mutable instance: setting a property on Default changes it for every reader,
    /// including overriding wrappers built on it. Settings left out of the initializer keep their
    /// type defaults, for example GroupPrivateMembers false, StaticMembers false,
    /// PinToTopMaxRecursionLevel 0 and FormatSpecifiers null.
    /// </summary>
    public static readonly PresentationOptions Default = new PresentationOptions
    {
      IntegerDisplayFormat = IntegerDisplayFormat.Decimal,
      AllowTargetInvoke = true,
      EvaluationTimeout = 1000,
      AllowStringConversionForObjects = true,
      AllowDebuggerDisplayEvaluation = true,
      EllipsizedLength = 255,
      EllipsizeStrings = true,
      AllowCrossThreadDependency = false,
      EvaluateDebuggerTypeProxy = true,
      PublicMembers = true,
      NonPublicMembers = true,
      FlattenHierarchy = true,
      TryInterpret = true,
      AllowNseSpecifier = true,
      PresentDisabledMethodWithTitle = false,
      InterpreterOptions = DebuggerOptions.InterpreterOptions.Default
    };
  }
}
