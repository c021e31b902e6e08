/*
 * Declares the read-only settings a value renderer reads. It joins the fetch settings of
 * IValueFetchOptions and the type-formatting settings it also inherits with switches for format
 * specifiers, pinning to top, integer display, string ellipsizing and escaping, and which members
 * get listed. Every member declared here is a getter, so an implementation fixes the values and
 * callers only read them.
 */
using System.Collections.Generic;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API.Formatting;

namespace Mono.Debugging.Client.Values.Render
{
  public interface IPresentationOptions : IValueFetchOptions, ITypeFormattingOptions
  {
    /// <summary>
    /// Specifiers are held as a set, so a repeated specifier counts once and a check is by
    /// membership, not by position.
    /// </summary>
    ISet<string> FormatSpecifiers { get; }
    bool AllowPinToTop { get; }
    ISet<string> AdditionalPinnedMembers { get; }
    int PinToTopMaxRecursionLevel { get; }
    IntegerDisplayFormat IntegerDisplayFormat { get; }
    bool AllowStringConversionForObjects { get; }
    bool AllowDebuggerDisplayEvaluation { get; }
    bool EllipsizeStrings { get; }
    int EllipsizedLength { get; }
    bool EscapeStrings { get; }
    bool WrapObjectPresentationWithBraces { get; }
    bool ShowCompilerGeneratedMembers { get; }
    bool ShowTypeVariables { get; }
    bool PresentDisabledMethodWithTitle { get; }
    // Variables presenter
    bool GroupPrivateMembers { get; }
    bool EvaluateDebuggerTypeProxy { get; }
    /// <summary>
    /// Public and non-public members have separate switches, so a caller can ask for either kind,
    /// both or neither.
    /// </summary>
    bool PublicMembers { get; }
    bool NonPublicMembers { get; }
    bool FlattenHierarchy { get; }
    bool StaticMembers { get; }
    bool ClusterArrays { get; }
    bool EnumerableResults { get; }
    bool RawNodeForDebuggerBrowsableValues { get; }
    bool IgnoreBrowsableAttribute { get; }
}
}
