/*
 * Reads the debuggee runtime version from the full assembly name of the assembly defining Int32,
 * which is the core library. The version is resolved once, on the first query, so the session's
 * metadata must already know that type. GetVersion returns the version only when its major is 5 or
 * above. For lower versions the comparison methods answer Unknown whenever they cannot decide, and
 * the caller falls back to another source.
 */
using System.Reflection;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using JetBrains.Util.Logging;
using Mono.Debugging.Debugee;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;

namespace Mono.Debugging.Win32.Debugee;

internal class FromAssemblyNameVersionProvider {
  private readonly CorDebuggerSession myDebuggerSession;
  private readonly Lazy<Version> myVersion;
  private readonly ILogger myLogger = Logger.GetLogger<FromAssemblyNameVersionProvider>();

  public FromAssemblyNameVersionProvider([NotNull] CorDebuggerSession corDebuggerSession) {
    myDebuggerSession = corDebuggerSession;
    myVersion = new Lazy<Version>(RetrieveVersion);
  }

  // null here means that we cannot determine the version from the assembly name -- it is less than .NET 5.0.
  [CanBeNull]
  public Version GetVersion() {
    if (myVersion.Value.Major >= 5) {
      return myVersion.Value; 
    }
    return null;
  }

  public TriState IsVersionAtLeast(int majorVersion, int? minorVersion = null) {
    var runtimeVersion = myVersion.Value;
    
    // Asked about 5 or above, the assembly version decides, e.g. runtime 6.0 and AtLeast(8) gives
    // No. Asked about a lower major, a runtime of 5 or more is surely at least that, so the answer
    // is Yes.
    if (majorVersion >= 5)
      return runtimeVersion.AtLeast(majorVersion, minorVersion) ? TriState.Yes : TriState.No;
    else if (runtimeVersion.Major >= 5)
      return TriState.Yes;
    else
      return TriState.Unknown;
  }

  public TriState IsVersionUpTo(int majorVersion, int? minorVersion = null) {
    var runtimeVersion = myVersion.Value;

    // Mirrors IsVersionAtLeast, e.g. runtime 8.0 and UpTo(3) gives No, because any major of 5 or
    // more exceeds a requested major below 5.
    if (majorVersion >= 5)
      return runtimeVersion.UpTo(majorVersion, minorVersion) ? TriState.Yes : TriState.No;
    else if (runtimeVersion.Major >= 5)
      return TriState.No;
    else
      return TriState.Unknown;
  }

  [NotNull]
  private Version RetrieveVersion() {
    // The full name is taken from the assembly of the Int32 type, and NotNull asserts that the
    // name is present.
    var coreLibName = GetIntMetadata().Assembly?.FullName.NotNull();
    var version = GetAssemblyVersionFromName(coreLibName);
    
    myLogger.Info($"Debugee .NET version determined using CorLib version: {version}");
    
    return version;
  }


  [NotNull]
  private IMetadataTypeLite GetIntMetadata() {
    var metadataType = GetKnownType(ElementType.I4);

    // The well-known type is cast to a class type and converted to the lite form, which exposes
    // its owning assembly.
    var jetBrainsMetadataType = JetMetadataToLite.ToLite(((IMetadataClassType) metadataType).Type.ToClassType());

    return jetBrainsMetadataType;
  }

  [NotNull]
  private IMetadataType GetKnownType(ElementType type) {
    return myDebuggerSession.MetadataStorage.MetadataLoader.GetWellKnownType(type).ToClassType();
  }
  
  [NotNull] 
  private static Version GetAssemblyVersionFromName(string assemblyName) {
    var assemblyFullName = assemblyName;
    var coreLibName = new AssemblyName(assemblyFullName);
    return coreLibName.Version;
  }

}
