using System.Collections.Generic;
using Debugger.Common.ManagedSymbols;
using JetBrains.Annotations;
using Mono.Debugging.Client.CallStacks;


namespace Mono.Debugging.Tools
{
  /// <summary>
  /// This interface doesn't represent single implementation - it "merges" implementations of IRuntimeMetadataTools for different
  /// languages, so even in the same call for the same role return values can be different.
  /// 
  /// If your tool is specific, please, create new clear interface for it and reference it's implementations directly.
  /// Don't add your methods here. I.e. Don't beak Single Responsibility Principle - otherwise your code will be costful to maintain.
  /// </summary>
  public interface IRuntimeMetadataTools
  {
    /// <summary>
    /// Never null; the merged per-language implementations may return different sets for the same
    /// frame.
    /// </summary>
    [NotNull]
    ISet<IManagedImport> GetAvailableImports([NotNull] IStackFrame stackFrame);

    /// <summary>
    /// Core library namespaces for this frame, never null.
    /// </summary>
    [NotNull]
    ISet<string> GetNamespacesFromCorLib(IStackFrame stackFrame);
  }


  /// <summary>
  /// This interface doesn't represent single implementation - it "merges" implementations of IRuntimeMetadataTools for different
  /// languages, so even in the same call for the same role return values can be different.
  /// 
  /// Think twice before adding methods to this class - only declare methods which are absolutely 
  /// required for everyone that uses these tools - i.e. Evaluation, So# etc.
  /// </summary>
  public interface IRuntimeMetadataTools<TMetaMethod> : IRuntimeMetadataTools
  {
    /// <returns>May return null for argument-only location.</returns>
    [CanBeNull]
    TMetaMethod GetCurrentMetadataMethod(IStackFrame stackFrame);

  }

}
