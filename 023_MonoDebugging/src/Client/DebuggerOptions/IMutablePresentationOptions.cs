/*
 * Every presentation and fetch option is declared again with a setter using new. Code holding this
 * interface can then assign them, while readers of IPresentationOptions and IValueFetchOptions see
 * only getters, and a class's single public get-set property can satisfy both declarations.
 */
using System.Collections.Generic;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Client.DebuggerOptions
{
  /// <summary>
  /// Presentation options whose values can be set, as an overriding layer or a clone is filled in.
  /// </summary>
  public interface IMutablePresentationOptions : IPresentationOptions, IMutableValueFetchOptions
  {
    /// <summary>
    /// FormatSpecifiers and AdditionalPinnedMembers are assigned by reference, so the assigner and
    /// this object share one set. This holds unless the set is copied, as MutableCloneWith does for
    /// FormatSpecifiers.
    /// </summary>
    new ISet<string> FormatSpecifiers { get; set; }
    new bool AllowPinToTop { get; set; }
    new ISet<string> AdditionalPinnedMembers { get; set; }
    new int PinToTopMaxRecursionLevel { get; set; }
    new IntegerDisplayFormat IntegerDisplayFormat { get; set; }
    new bool AllowStringConversionForObjects { get; set; }
    new bool AllowDebuggerDisplayEvaluation { get; set; }
    new bool EllipsizeStrings { get; set; }
    new int EllipsizedLength { get; set; }
    new bool EscapeStrings { get; set; }
    new bool WrapObjectPresentationWithBraces { get; set; }
    new bool ShowCompilerGeneratedMembers { get; set; }
    new bool PresentDisabledMethodWithTitle { get; set; }
    new bool GroupPrivateMembers { get; set; }
    new bool EvaluateDebuggerTypeProxy { get; set; }
    new bool PublicMembers { get; set; }
    new bool NonPublicMembers { get; set; }
    new bool FlattenHierarchy { get; set; }
    new bool StaticMembers { get; set; }
    new bool ClusterArrays { get; set; }
    new bool EnumerableResults { get; set; }
    new bool RawNodeForDebuggerBrowsableValues { get; set; }
    new bool IgnoreBrowsableAttribute { get; set; }
  }
}
