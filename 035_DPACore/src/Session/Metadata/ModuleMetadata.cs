/*
 * Loads a module's metadata and PE image from a file path and answers questions about its methods:
 * token lookup by type and method name, body hashes, and state machine attribute arguments. If the
 * path is not absolute, the file is missing, or loading throws, the instance stays unloaded: MVID
 * is Guid.Empty and IsImageBodyLoaded is false. The name-to-token map is built lazily, the first
 * time GetMethodsHashes reads it.
 */
using System;
using System.Collections.Generic;
using JetBrains.Common.Util.Metadata.LowLevelMetadata;
using JetBrains.Common.Util.Metadata.LowLevelMetadata.Hashes;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.Impl;
using JetBrains.Metadata.Utils;
using JetBrains.Metadata.Utils.PE;
using JetBrains.Util;
using JetBrains.Util.Extension;
using JetBrains.Util.FileSystemUtils;
using JetBrains.Util.Logging;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using DPA.Core.Processing.Impl;
using DPA.Core.Model.Id;
using DPA.Core.Storage.Dal;
using DPA.Core.Util;

namespace DPA.Core.Session.Metadata
{
  public class ModuleMetadata : IModuleMetadata, IDisposable
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<ModuleMetadata>();
    [CanBeNull] private readonly IMetadataAccess myMetadataAccess;
    private readonly LowLevelMetadataWithoutCache myLowLevelMetadata;
    private readonly System.IO.FileStream myPeFile;
    /// <summary>
    /// Method tokens grouped by declaring type name and method name. Overloads share one key.
    /// </summary>
    private readonly Lazy<Dictionary<TypeFqnAndMethodName, List<MetadataToken>>> myMetadataMethodsByName;
    private readonly MethodBodyHashesCalculator myMethodBodyHashesCalculator;

    public FileSystemPath ModulePath { get; }

    public Guid MVID { get; }

    public ModuleMetadata([NotNull] FileSystemPath moduleIlPath)
    {
      ModulePath = moduleIlPath ?? throw new ArgumentNullException(nameof(moduleIlPath));
      // In the unloaded state an empty map is supplied, so the field is never null.
      if (!moduleIlPath.IsAbsolute || !moduleIlPath.ExistsFile)
      {
        myMetadataAccess = null;
        myLowLevelMetadata = null;
        myPeFile = null;
        MVID = Guid.Empty;
        myMetadataMethodsByName = new Lazy<Dictionary<TypeFqnAndMethodName, List<MetadataToken>>>(() => new Dictionary<TypeFqnAndMethodName, List<MetadataToken>>());
        return;
      }

      myMetadataMethodsByName = new Lazy<Dictionary<TypeFqnAndMethodName, List<MetadataToken>>>(GetMethodsByNames);

      // The modification time is compared before and after loading. A change throws, and the catch
      // below turns that into the unloaded state.
      var timestamp = moduleIlPath.FileModificationTimeUtc;
      try
      {
        myMetadataAccess = MetadataProviderFactory.DefaultProvider.GetFromFile(moduleIlPath.ToVirtualFileSystemPath());
        myLowLevelMetadata = new LowLevelMetadataWithoutCache(myMetadataAccess);
        // FileShare.ReadWrite lets the stream open even while other handles on the file have write
        // access.
        myPeFile = moduleIlPath.OpenStream(System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
        myMethodBodyHashesCalculator = new MethodBodyHashesCalculator(myLowLevelMetadata, new PEFile(BinaryReaders.FromStream(myPeFile)));
        MVID = myLowLevelMetadata.Mvid;
        if (moduleIlPath.FileModificationTimeUtc != timestamp)
        {
          myMetadataAccess.Dispose();
          throw new ApplicationException("file was modified while reading");
        }
      }
      catch (Exception ex)
      {
        // Any load failure leaves myMetadataAccess null, so IsImageBodyLoaded reports false, and
        // the failure is logged as a warning.
        myMetadataAccess = null;
        myLowLevelMetadata = null;
        myPeFile = null;
        MVID = Guid.Empty;
        ourLogger.Warn(ex, ExceptionOrigin.BackgroundOrAsync, $"Can't load module metadata {moduleIlPath}");
      }
    }

    private Dictionary<TypeFqnAndMethodName, List<MetadataToken>> GetMethodsByNames()
    {
      var dictionary = new Dictionary<TypeFqnAndMethodName, List<MetadataToken>>();
      foreach (var methodDef in myLowLevelMetadata.MethodDefs)
      {
        var methodAttrs = myLowLevelMetadata.GetMethodProperties(methodDef);
        var typeNameBuilder = new System.Text.StringBuilder();
        // The chain's last element is the outermost type, written with its full name. The inner
        // types follow, each after a '+', giving for example Ns.Outer+Inner.
        var nestedChain = myLowLevelMetadata.GetNestedTypesChain(methodAttrs.DeclaringType);
        typeNameBuilder.Append(myLowLevelMetadata.GetTypeDefProperties(nestedChain[nestedChain.Count - 1]).FullName);
        for (int i = nestedChain.Count - 2; i >= 0; i--)
        {
          typeNameBuilder.Append("+");
          typeNameBuilder.Append(myLowLevelMetadata.GetTypeDefProperties(nestedChain[i]).TypeName);
        }

        var key = new TypeFqnAndMethodName(typeNameBuilder.ToString(), methodAttrs.Name);
        if (!dictionary.TryGetValue(key, out var list))
        {
          list = new List<MetadataToken>();
          dictionary.Add(key, list);
        }

        list.Add((MetadataToken)methodDef.Value);
      }

      return dictionary;
    }

    public string GetStateMachineAttribute(MetadataToken methodToken)
    {
      try
      {
        var customAttributes = myLowLevelMetadata.GetCustomAttributes(methodToken);
        foreach (var attribute in customAttributes)
        {
          var attributeTypeName = myLowLevelMetadata.GetCustomAttributeTypeRef(attribute).TypeName;
          // Only async and iterator state machine attributes are considered, and the first one
          // with a matching blob wins.
          if ((attributeTypeName == "AsyncStateMachineAttribute") || (attributeTypeName == "IteratorStateMachineAttribute"))
          {
            var customAttributeProperties = myLowLevelMetadata.GetCustomAttributeProperties(attribute);
            var reader = customAttributeProperties.Value.CreateReader();
            // A custom attribute blob starts with the prolog 0x0001, stored as bytes 1 then 0. The
            // string read after it is the attribute's argument. Any exception returns null.
            if ((reader.Length >= 3) && (reader.ReadByte() == 1) && (reader.ReadByte() == 0))
            {
              return reader.ReadUtf8Constant();
            }
          }
        }

        return null;
      }
      catch
      {
        return null;
      }
    }

    public bool TryCalculateHash(MetadataToken methodToken, out MethodBodyHash hash)
    {
      try
      {
        var methodProperties = myLowLevelMetadata.GetMethodProperties(methodToken);
        var declaringTypeProperties = myLowLevelMetadata.GetTypeDefProperties(methodProperties.DeclaringType);
        // The body hash is combined with hashes of the method name and the declaring type's full
        // name, so equal bodies in different methods hash differently. Any exception yields false
        // and a default hash.
        hash = new MethodBodyHash(myMethodBodyHashesCalculator.CalculateMethodBodyHash(methodToken)
                                           .AddHash(methodProperties.Name.ComputeStringHash())
                                           .AddHash(declaringTypeProperties.FullName.ComputeStringHash()));
        return true;
      }
      catch
      {
        hash = default(MethodBodyHash);
        return false;
      }
    }

    public List<KeyValuePair<MetadataToken, MethodBodyHash>> GetMethodsHashes(TypeFqnAndMethodName typeFqnAndMethodName)
    {
      // This check must run before the lazy map is read, because after a failed load its factory
      // would read null metadata. Tokens whose hash fails are left out.
      if (!IsImageBodyLoaded)
        throw new ApplicationException("Method body is not loaded");
      if (!myMetadataMethodsByName.Value.TryGetValue(typeFqnAndMethodName, out var methodTokens))
      {
        return new List<KeyValuePair<MetadataToken, MethodBodyHash>>();
      }

      var hashes = new List<KeyValuePair<MetadataToken, MethodBodyHash>>();
      foreach (var methodToken in methodTokens)
        if (TryCalculateHash(methodToken, out var hash))
          hashes.Add(new KeyValuePair<MetadataToken, MethodBodyHash>(methodToken, hash));
      return hashes;
    }

    public bool IsImageBodyLoaded => myMetadataAccess != null;

    public void Dispose()
    {
      // The null-conditional calls cover unloaded instances, where these fields are null.
      myMetadataAccess?.Dispose();
      myPeFile?.Dispose();
    }
  }
}
