/*
 * Builds a RuntimeStackTrace from a call tree index or from a managed method index.
 * TryResolveByMethodToken maps a module MVID and a metadata token to that managed method index.
 */
using DPA.Core.Model.Session;
using JetBrains.Metadata.Access;

namespace DPA.Core.Session.Metadata
{
  public interface ICallTree
  {
    RuntimeStackTrace ResolveStackTrace(int calltreeIndex);
    RuntimeStackTrace ResolveStackTraceByMethodIndex(int managedMethodIndex);
    bool TryResolveByMethodToken(System.Guid mvid, MetadataToken token, out int managedMethodIndex);
  }
}
