/*
 * Layers sparse overrides on top of another IPresentationOptions. Each setting has a nullable
 * backing field that stays null until its setter runs. The getter returns the stored value when
 * there is one and otherwise reads the parent on every access, so unset settings follow later
 * changes in the parent. A parent can itself be an overriding instance, so a lookup walks down the
 * chain to the first layer that set the value. PresentationOptionsEx.WithOverridden creates and
 * fills these wrappers in one step.
 */
using System.Collections.Generic;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.MetadataLite.API.Formatting;

namespace Mono.Debugging.Client.Values.Render
{
  public class OverridingPresentationOptions: IMutablePresentationOptions
  {
    /// <summary>
    /// The getter of every unset setting reads this object. The constructor does not check it, so
    /// with a null parent any such getter throws NullReferenceException.
    /// </summary>
    private readonly IPresentationOptions myParentOptions;

    /// <summary>
    /// Reference-typed overrides use null to mean "not set": this set, the name aliases, the
    /// interpreter options and the pinned members. Assigning null through the property therefore
    /// reverts that setting to the parent's value.
    /// </summary>
    private ISet<string> myFormatSpecifiers;
    /// <summary>
    /// Value-typed overrides are Nullable&lt;T&gt;, but the public setters take the non-nullable
    /// type. Once assigned, these settings cannot be cleared back to inheriting from the parent.
    /// </summary>
    private bool? myAllowPinToTop;
    private int? myPinToTopMaxRecursionLevel;
    
    private IntegerDisplayFormat? myIntegerDisplayFormat;
    private bool? myAllowStringConversionForObjects;
    private bool? myAllowDebuggerDisplayEvaluation;
    private bool? myAllowTargetInvoke;
    private bool? myEllipsizeStrings;
    private int? myEllipsizedLength;
    private bool? myEscapeStrings;
    private bool? myAllowCrossThreadDependency;
    private int? myEvaluationTimeout;
    private bool? myWrapObjectPresentationWithBraces;
    /// <summary>
    /// Backs ShowCompilerGeneratedMembers, even though the field name is shorter.
    /// </summary>
    private bool? myCompilerGeneratedMembers;
    private bool? myAllowCachingCompilationResult;
    private bool? myGroupPrivateMembers;

    private bool? myEvaluateDebuggerTypeProxy;
    private bool? myPublicMembers;
    private bool? myNonPublicMembers;
    private bool? myFlattenHierarchy;
    private bool? myStaticMembers;

    private bool? myFullyQualifiedNames;
    private bool? myAssemblyQualification;
    private bool? myUseTypeAliases;

    private bool? myClusterArrays;
    private bool? myEnumerableResults;

    private bool? myTryInterpret;
    private bool? myRawNodeForDebuggerBrowsableValues;
    private bool? myIgnoreBrowsableAttribute;
    private bool? myAllowNseSpecifier;
    private bool? myShowTypeVariables;
    private bool? myAllowDisabledMethodsInvoke;

    private bool? myPresentDisabledMethodWithTitle;

    private IReadOnlyDictionary<string, string> myNameAliases;
    private IInterpreterOptions myInterpreterOptions;
    private bool? myInterpretAutoProperties;
    private ISet<string> myAdditionalPinnedMembers;
    /// <summary>
    /// Backs StopOnBreakpoints.
    /// </summary>
    private bool? myIsStopOnBreakpoints;
    
    /// <summary>
    /// Every field starts null, so a fresh instance reports exactly the parent's values until a
    /// setter runs.
    /// </summary>
    public OverridingPresentationOptions(IPresentationOptions myParent)
    {
      myParentOptions = myParent;
    }

    /// <summary>
    /// Example: with PresentationOptions.Default as parent, this reads true. After it is set to
    /// false here it reads false, while EvaluationTimeout, never set, still returns the parent's
    /// 1000.
    /// </summary>
    public bool AllowTargetInvoke { get => myAllowTargetInvoke ?? myParentOptions.AllowTargetInvoke; set => myAllowTargetInvoke = value; }
    public int EvaluationTimeout { get => myEvaluationTimeout ?? myParentOptions.EvaluationTimeout; set => myEvaluationTimeout = value; }
    public bool AllowCrossThreadDependency { get => myAllowCrossThreadDependency ?? myParentOptions.AllowCrossThreadDependency; set => myAllowCrossThreadDependency = value; }
    public bool StopOnBreakpoints { get => myIsStopOnBreakpoints ?? myParentOptions.StopOnBreakpoints; set => myIsStopOnBreakpoints = value; }

    public bool TryInterpret { get => myTryInterpret ?? myParentOptions.TryInterpret; set => myTryInterpret = value; }
    public bool AllowDisabledMethodsInvoke { get => myAllowDisabledMethodsInvoke ?? myParentOptions.AllowDisabledMethodsInvoke; set => myAllowDisabledMethodsInvoke = value; }
    public bool AllowCachingCompilationResult { get => myAllowCachingCompilationResult ?? myParentOptions.AllowCachingCompilationResult; set => myAllowCachingCompilationResult = value; }
    public bool AllowNseSpecifier { get => myAllowNseSpecifier ?? myParentOptions.AllowNseSpecifier; set => myAllowNseSpecifier = value; }

    /// <summary>
    /// An empty dictionary differs from null here. Empty hides the parent's aliases, while null
    /// falls through to them.
    /// </summary>
    public IReadOnlyDictionary<string, string> NameAliases { get => myNameAliases ?? myParentOptions.NameAliases; set => myNameAliases = value; }
    public IInterpreterOptions InterpreterOptions { get => myInterpreterOptions ?? myParentOptions.InterpreterOptions; set => myInterpreterOptions = value; }
    public bool InterpretAutoProperties { get => myInterpretAutoProperties ?? myParentOptions.InterpretAutoProperties; set => myInterpretAutoProperties = value; }

    /// <summary>
    /// The assigned set is stored by reference, so later edits to that same set object show through
    /// this property.
    /// </summary>
    public ISet<string> FormatSpecifiers { get => myFormatSpecifiers ?? myParentOptions.FormatSpecifiers; set => myFormatSpecifiers = value; }
    public bool AllowPinToTop { get => myAllowPinToTop ?? myParentOptions.AllowPinToTop; set => myAllowPinToTop = value; }
    public ISet<string> AdditionalPinnedMembers { get => myAdditionalPinnedMembers ?? myParentOptions.AdditionalPinnedMembers; set => myAdditionalPinnedMembers = value; }
    /// <summary>
    /// Chain example: an inner layer sets this to 3, and an outer layer wrapping it leaves it
    /// unset. The outer layer then returns 3 from the inner layer, not the root's value.
    /// </summary>
    public int PinToTopMaxRecursionLevel { get => myPinToTopMaxRecursionLevel ?? myParentOptions.PinToTopMaxRecursionLevel; set => myPinToTopMaxRecursionLevel = value; }


    public IntegerDisplayFormat IntegerDisplayFormat { get => myIntegerDisplayFormat ?? myParentOptions.IntegerDisplayFormat; set => myIntegerDisplayFormat = value; }
    public bool AllowStringConversionForObjects { get => myAllowStringConversionForObjects ?? myParentOptions.AllowStringConversionForObjects; set => myAllowStringConversionForObjects = value; }
    public bool AllowDebuggerDisplayEvaluation { get => myAllowDebuggerDisplayEvaluation ?? myParentOptions.AllowDebuggerDisplayEvaluation; set => myAllowDebuggerDisplayEvaluation = value; }

    public bool EllipsizeStrings { get => myEllipsizeStrings ?? myParentOptions.EllipsizeStrings; set => myEllipsizeStrings = value; }
    /// <summary>
    /// Independent of EllipsizeStrings: overriding one leaves the other inherited from the parent.
    /// </summary>
    public int EllipsizedLength { get => myEllipsizedLength ?? myParentOptions.EllipsizedLength; set => myEllipsizedLength = value; }
    public bool EscapeStrings { get => myEscapeStrings ?? myParentOptions.EscapeStrings; set => myEscapeStrings = value; }
    public bool WrapObjectPresentationWithBraces { get => myWrapObjectPresentationWithBraces ?? myParentOptions.WrapObjectPresentationWithBraces; set => myWrapObjectPresentationWithBraces = value; }

    public bool ShowCompilerGeneratedMembers { get => myCompilerGeneratedMembers ?? myParentOptions.ShowCompilerGeneratedMembers; set => myCompilerGeneratedMembers = value; }
    public bool ShowTypeVariables { get => myShowTypeVariables ?? myParentOptions.ShowTypeVariables; set => myShowTypeVariables = value; }
    public bool PresentDisabledMethodWithTitle { get => myPresentDisabledMethodWithTitle ?? myParentOptions.PresentDisabledMethodWithTitle; set => myPresentDisabledMethodWithTitle = value; }

    public bool GroupPrivateMembers { get => myGroupPrivateMembers ?? myParentOptions.GroupPrivateMembers; set => myGroupPrivateMembers = value; }

    public bool EvaluateDebuggerTypeProxy { get => myEvaluateDebuggerTypeProxy ?? myParentOptions.EvaluateDebuggerTypeProxy; set => myEvaluateDebuggerTypeProxy = value; }
    public bool PublicMembers { get => myPublicMembers ?? myParentOptions.PublicMembers; set => myPublicMembers = value; }
    public bool NonPublicMembers { get => myNonPublicMembers ?? myParentOptions.NonPublicMembers; set => myNonPublicMembers = value; }
    public bool FlattenHierarchy { get => myFlattenHierarchy ?? myParentOptions.FlattenHierarchy; set => myFlattenHierarchy = value; }
    public bool StaticMembers { get => myStaticMembers ?? myParentOptions.StaticMembers; set => myStaticMembers = value; }

    public bool ClusterArrays { get => myClusterArrays ?? myParentOptions.ClusterArrays; set => myClusterArrays = value; }
    public bool EnumerableResults { get => myEnumerableResults ?? myParentOptions.EnumerableResults; set => myEnumerableResults = value; }
    public bool RawNodeForDebuggerBrowsableValues { get => myRawNodeForDebuggerBrowsableValues ?? myParentOptions.RawNodeForDebuggerBrowsableValues; set => myRawNodeForDebuggerBrowsableValues = value; }
    public bool IgnoreBrowsableAttribute { get => myIgnoreBrowsableAttribute ?? myParentOptions.IgnoreBrowsableAttribute; set => myIgnoreBrowsableAttribute = value; }

    public bool FullyQualifiedNames { get => myFullyQualifiedNames ?? myParentOptions.FullyQualifiedNames; set => myFullyQualifiedNames = value; }
    public bool AssemblyQualification { get => myAssemblyQualification ?? myParentOptions.AssemblyQualification; set => myAssemblyQualification = value; }
    public bool UseTypeAliases { get => myUseTypeAliases ?? myParentOptions.UseTypeAliases; set => myUseTypeAliases = value; }
  }
}
