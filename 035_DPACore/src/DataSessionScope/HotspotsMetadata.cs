/*
 * Builds text descriptions of call-tree stack traces, caching fully qualified method names by
 * managed method index. GetStackTraceMetadata resolves a tree index into frames and appends one
 * segment per frame, and it calls GetMethodMetadata for user-code frames.
 */
using System.Collections.Generic;
using System.Text;
using DPA.Core.Session.Metadata;
using JetBrains.Annotations;

namespace DPA.Core.DataSessionScope
{
  [UsedImplicitly]
  public class HotspotsMetadata : IHotspotsMetadata
  {
    private readonly ICallTree myDataSessionCallTree;
    private readonly ISessionMetadata mySessionMetadata;
    /// <summary>
    /// Cache of method index to fully qualified name; entries are never evicted.
    /// </summary>
    private readonly Dictionary<int, string> myMetadata = new Dictionary<int, string>();

    public HotspotsMetadata(ISessionMetadata sessionMetadata, ICallTree dataSessionCallTree)
    {
      this.mySessionMetadata = sessionMetadata;
      this.myDataSessionCallTree = dataSessionCallTree;
    }

    public string GetStackTraceMetadata(int treeIndex)
    {
      var stackTrace = myDataSessionCallTree.ResolveStackTrace(treeIndex);
      var metadataBuilder = new StringBuilder();
      // For tree index 7, a user frame with method 12 named N.C.M at IL offset 5, followed by a
      // non-user frame 3, the result is "(7):/N.C.M/5/3".
      metadataBuilder.Append($"({treeIndex}):");
      foreach (var stackFrame in stackTrace.StackFrames)
      {
        if (stackFrame.IsUserCode)
        {
          metadataBuilder.Append('/');
          metadataBuilder.Append(GetMethodMetadata(stackFrame.ManagedMethodIndex));
          metadataBuilder.Append('/');
          metadataBuilder.Append(stackFrame.IlOffset);
        }
        else
        {
          metadataBuilder.Append('/');
          // Non-user frames contribute only the raw method index, with no name lookup and no IL
          // offset.
          metadataBuilder.Append(stackFrame.ManagedMethodIndex);   
        }
      }
      
      return metadataBuilder.ToString();
    }
    
    public string GetMethodMetadata(int methodIndex)
    {
      // Only the first request for an index reaches the session metadata; later requests are
      // served from the cache.
      if (myMetadata.TryGetValue(methodIndex, out var methodMetadata))
        return methodMetadata;
      
      methodMetadata = mySessionMetadata.SessionMethods.GetMetadataMethod(methodIndex).MethodNameParts.Fqn;
      myMetadata[methodIndex] = methodMetadata;
      return methodMetadata;
    }
  }
}
