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

namespace JetBrains.Debugger.BrowserHub.Model.BrowserHubModelToDebuggerWorker {
  /// <summary>
  /// <p>An app environment is a scene where the app is built and running. It always has a path to the main app environment assembly.</p>
  /// </summary>
  [PublicAPI]
  public sealed class RdAppEnvironmentInfo : IPrintable, IEquatable<RdAppEnvironmentInfo> {
    /// <summary>
    /// Per the summary, this always holds the main assembly path; the constructor rejects null but
    /// accepts an empty string.
    /// </summary>
    [NotNull] public string OutputAssemblyPath { get; private set; }
  
    public RdAppEnvironmentInfo([NotNull] string outputAssemblyPath) {
      if (outputAssemblyPath == null) throw new ArgumentNullException("outputAssemblyPath");
      
      OutputAssemblyPath = outputAssemblyPath;
    }
    
    public void Deconstruct([NotNull] out string outputAssemblyPath) {
      outputAssemblyPath = OutputAssemblyPath;
    }
    
    
    public override bool Equals(object obj) {
      if (obj == null) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != GetType()) return false;
      return Equals((RdAppEnvironmentInfo) obj);
    }
    
    public bool Equals(RdAppEnvironmentInfo other) {
      if (other == null) return false;
      if (ReferenceEquals(this, other)) return true;
      // Compared with string ==, which is ordinal and case-sensitive, so paths that differ only in
      // case or separators are unequal.
      return OutputAssemblyPath == other.OutputAssemblyPath;
    }
    
    public override int GetHashCode() {
      unchecked {
        var hash = 0;
        // Hash uses the same single field as Equals, so equal infos always hash alike.
        hash = (hash * 31) + OutputAssemblyPath.GetHashCode();
        return hash;
      }
    }
    
    public void Print(PrettyPrinter printer) {
      printer.Println("RdAppEnvironmentInfo (");
      using (printer.IndentCookie()) {
        printer.Print("outputAssemblyPath = "); OutputAssemblyPath.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    public override string ToString() {
      var printer = new SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }
    
    /// <summary>
    /// A single string with no id; the constructor rethrows on a null string read from the wire.
    /// </summary>
    public static CtxReadDelegate<RdAppEnvironmentInfo> Read = (SerializationCtx ctx, UnsafeReader reader) => {
      var outputAssemblyPath = reader.ReadString();
      return new RdAppEnvironmentInfo(outputAssemblyPath);
    };
    
    public static CtxWriteDelegate<RdAppEnvironmentInfo> Write = (SerializationCtx ctx, UnsafeWriter writer, RdAppEnvironmentInfo value) => {
      writer.Write(value.OutputAssemblyPath);
    };
    
  }
}
