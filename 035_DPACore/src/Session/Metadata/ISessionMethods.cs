/*
 * Holds per-session method data keyed by an integer managed method index: IL-to-native maps,
 * metadata methods, sequence points, async declaration links, IL hashes and persisted Model.Method
 * records. Lookups mostly follow the Try pattern, and each Set call pairs with a TryGet
 * counterpart.
 */
using System;
using DPA.Core.Model.Session;
using DPA.Core.Session.Metadata;
using DPA.Core.Storage;
using DPA.Core.Storage.Dal;
using JetBrains.Metadata.Access;

namespace DPA.Core.Session.Metadata
{
  public interface ISessionMethods
  {
    bool TryGetILToNativeMap(int managedMethodIndex, out ILToNativeMap iLToNativeMap);
    MetadataMethod GetMetadataMethod(int managedMethodIndex);
    bool TryGetSequencePoints(int managedMethodIndex, out SequencePoint[] sequencePoints);
    /// <summary>
    /// Reverse lookup: maps a module MVID and a method token back to the managed method index that
    /// the other members take.
    /// </summary>
    bool TryGetMetadataMethod(Guid mvid, MetadataToken methodToken, out int managedMethodIndex);

    void LogStackFrameResolveInfo(int managedMethodIndex,
      int nativeOffset,
      int ilOffset, int? ilNextOffset,
      bool accurateNext,
      JoinedSequencePoint? joinedSequencePoint);

    void SetAsyncMethodDeclaration(int managedMethodIndex, int declarationManagedMethodIndex);
    bool TryGetAsyncMethodDeclaration(int managedMethodIndex, out int declarationManagedMethodIndex);

    bool IsMethodPersisted(int managedMethodIndex);
    void SetMethodIlHash(
      int managedMethodIndex,
      MethodBodyHash hash);
    
    /// <summary>
    /// Unlike SetMethodIlHash, this lookup is keyed by a Model.Method, not by a managed method
    /// index.
    /// </summary>
    bool TryGetMethodIlHash(Model.Method method, out MethodBodyHash hash);
    bool TryGetPersistedMethod(int managedMethodIndex, out Model.Method method);
    void SetPersistedMethod(int managedMethodIndex, Model.Method method);
    
    void ProcessMethodsUntilCallTreeNodeIndex(int callTreeNodeIndex);
  }
}
