// ReSharper disable RedundantNameQualifier
// ReSharper disable RedundantUsingDirective
// ReSharper disable RedundantEmptyNamespaceBody
// ReSharper disable RedundantNameQualifier
// ReSharper disable ConvertIfStatementToConditionalTernaryExpression
// ReSharper disable RedundantCaseLabel
// ReSharper disable RedundantNameQualifier
// ReSharper disable ConvertToAutoPropertyWithPrivateSetter
// ReSharper disable UseObjectOrCollectionInitializer
// ReSharper disable NotAccessedField.Local
// ReSharper disable InvertIf
// ReSharper disable ArrangeThisQualifier
// ReSharper disable RedundantUsingDirective
// ReSharper disable UnusedMethodReturnValue.Global
// ReSharper disable InconsistentNaming
using System;
using JetBrains.Annotations;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Util;
using JetBrains.Serialization;

namespace JetBrains.Debugger.BrowserHub.Model.BrowserHubToFrontendModel {
  /// <summary>
  /// <p>An information about mono runtime which can be attached from an _external_ RD client.</p>
  /// </summary>
  [PublicAPI]
  public sealed class RdMonoRuntimeInfo : IPrintable, IEquatable<RdMonoRuntimeInfo> {
    /// <summary>
    /// Equality and the hash use both RuntimeId and Generation, so two infos with the same runtime
    /// id but different generations are unequal.
    /// </summary>
    public int RuntimeId { get; private set; }
    public int Generation { get; private set; }
  
    public RdMonoRuntimeInfo(int runtimeId, int generation) {
      RuntimeId = runtimeId;
      Generation = generation;
    }
    
    public void Deconstruct(out int runtimeId, out int generation) {
      runtimeId = RuntimeId;
      generation = Generation;
    }
    
    
    public override bool Equals(object obj) {
      if (obj == null) return false;
      if (ReferenceEquals(this, obj)) return true;
      // Requires an exact type match; the class is sealed, so this only rejects objects of other
      // types.
      if (obj.GetType() != GetType()) return false;
      return Equals((RdMonoRuntimeInfo) obj);
    }
    
    public bool Equals(RdMonoRuntimeInfo other) {
      if (other == null) return false;
      if (ReferenceEquals(this, other)) return true;
      return RuntimeId == other.RuntimeId && Generation == other.Generation;
    }
    
    public override int GetHashCode() {
      // Unchecked lets the multiply-by-31 wrap on overflow instead of throwing. Example: runtimeId
      // 2, generation 5 gives (0*31+2)*31+5 = 67.
      unchecked {
        var hash = 0;
        hash = (hash * 31) + RuntimeId.GetHashCode();
        hash = (hash * 31) + Generation.GetHashCode();
        return hash;
      }
    }
    
    public void Print(PrettyPrinter printer) {
      printer.Println("RdMonoRuntimeInfo (");
      using (printer.IndentCookie()) {
        printer.Print("runtimeId = "); RuntimeId.PrintEx(printer); printer.Println();
        printer.Print("generation = "); Generation.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    public override string ToString() {
      var printer = new SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }
    
    /// <summary>
    /// Two ints in a fixed order with no id, so this is a plain value copied across the wire, not a
    /// bound object.
    /// </summary>
    public static CtxReadDelegate<RdMonoRuntimeInfo> Read = (SerializationCtx ctx, UnsafeReader reader) => {
      var runtimeId = reader.ReadInt();
      var generation = reader.ReadInt();
      return new RdMonoRuntimeInfo(runtimeId, generation);
    };
    
    /// <summary>
    /// The field order must match Read: RuntimeId first, then Generation.
    /// </summary>
    public static CtxWriteDelegate<RdMonoRuntimeInfo> Write = (SerializationCtx ctx, UnsafeWriter writer, RdMonoRuntimeInfo value) => {
      writer.Write(value.RuntimeId);
      writer.Write(value.Generation);
    };
    
  }
}
