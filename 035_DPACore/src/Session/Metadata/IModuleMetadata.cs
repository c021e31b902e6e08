/*
 * Describes the metadata of one module, identified by its path and MVID, and must be disposed. It
 * reports whether the image body is loaded, hashes one method body by token with the Try pattern,
 * and lists token–hash pairs for a type FQN and a method name.
 */
using System;
using System.Collections.Generic;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Processing.Impl;
using DPA.Core.Storage.Dal;
using JetBrains.Annotations;
using JetBrains.Metadata.Access;
using JetBrains.Util;

namespace DPA.Core.Session.Metadata
{
  public interface IModuleMetadata : IDisposable
  {
    [NotNull]
    FileSystemPath ModulePath { get; }
    Guid MVID { get; }

    bool IsImageBodyLoaded { get; }

    bool TryCalculateHash(MetadataToken methodToken, out MethodBodyHash hash);
    
    List<KeyValuePair<MetadataToken, MethodBodyHash>> GetMethodsHashes(TypeFqnAndMethodName typeFqnAndMethodName);
  }
}
