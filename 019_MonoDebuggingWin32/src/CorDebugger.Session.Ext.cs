/*
 * Extension methods on CorDebuggerSession. GetTypeName formats an ICorDebugType's metadata type in
 * CLR style, but when metadata describes a COM type it uses the first COM interface's name
 * instead. GetTargetProcessPlatform returns PlatformUtil.RuntimePlatform.
 */
using System.Linq;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.HabitatDetector;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils.CodeTextWriter;
using JetBrains.Platform.Core.Win32;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Evaluation.Metadata;
using Mono.Debugging.Metadata;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Win32;

public static class CorDebuggerSessionEx
{
  public static string GetTypeName(this CorDebuggerSession corDebuggerSession, ICorDebugType type)
  {
    // A null type yields an empty string, not an exception.
    if (type == null)
      return string.Empty;

    var meta = CorMetadataUtil.GetMetadataType(type, corDebuggerSession);

    // ICorDebugType can be a COM type, but metadata can claim object.
    // In this case return the .NET COM type instead of metadata name.
    if (meta is IMetadataClassType metaClass && metaClass.Type is IComMetadataTypeInfo comMetadataTypeInfo)
    {
      if (!comMetadataTypeInfo.ComInterfaces.IsEmpty())
      {
        var typeName = comMetadataTypeInfo.ComInterfaces.First();
        return typeName.FormatTypeNameClrStyle();
      }

      // A COM type with no listed interfaces falls back to its metadata name.
      return meta.FormatTypeNameClrStyle();
    }

    return meta.FormatTypeNameClrStyle();
  }

  public static JetPlatform GetTargetProcessPlatform(this CorDebuggerSession corDebuggerSession)
  {
    return PlatformUtil.RuntimePlatform;
  }
}
