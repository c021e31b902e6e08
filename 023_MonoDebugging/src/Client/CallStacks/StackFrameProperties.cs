/*
 * Holds a frame's facts as values fixed when the object is made, so nothing about the frame
 * changes afterwards. The one exception is ExtraPresentation, a settable string such as the
 * pinned-locals text that GetFrameExtraPresentation builds.
 */
namespace Mono.Debugging.Client.CallStacks
{
  /// <summary>What an engine's properties provider tells of one frame: where it stands, in which module, method and type, and of which kind.</summary>
  public class StackFrameProperties : IStackFrameProperties
  {
    /// <summary>
    /// Each argument goes to the property in the same position. Seven bool and five string
    /// parameters sit next to others of their type, so two swapped arguments still compile, and
    /// callers must keep this order.
    /// </summary>
    public StackFrameProperties(StackFrameOrigin origin, SourceLocation location, long ipOffset, string addressSpace, bool isPrefixLink,
      bool is_subprogram, bool isNonUserCode, bool isExceptionTrace, bool isExternalCode, bool showAddressSpace, string moduleName,
      string methodName, string typeName, string @namespace, StackFrameKind frameKind, bool hiddenWithWarning, uint jmcMetadataToken)
    {
      FrameOrigin = origin;
      SourceLocation = location;
      IpOffset = ipOffset;
      AddressSpace = addressSpace;
      IsPrefixLink = isPrefixLink;
      IsSubprogram = is_subprogram;
      IsNonUserCode = isNonUserCode;
      IsExceptionTrace = isExceptionTrace;
      IsExternalCode = isExternalCode;
      ShowAddressSpace = showAddressSpace;
      ModuleName = moduleName;
      MethodName = methodName;
      TypeName = typeName;
      Namespace = @namespace;
      FrameKind = frameKind;
      HiddenWithWarning = hiddenWithWarning;
      JmcMetadataToken = jmcMetadataToken;
    }

    /// <summary>
    /// Only FrameOrigin, FrameKind, SourceLocation and IsExceptionTrace can be read through
    /// IStackFrameProperties. The other members need a cast to this class.
    /// </summary>
    public StackFrameOrigin FrameOrigin { get; }
    public SourceLocation SourceLocation { get; }
    public long IpOffset { get; }
    public string AddressSpace { get; }
    public bool IsPrefixLink { get; }
    public bool IsSubprogram { get; }
    public bool IsNonUserCode { get; }
    public bool IsExceptionTrace { get; }
    public bool IsExternalCode { get; }
    public bool ShowAddressSpace { get; }
    public string ModuleName { get; }
    public string MethodName { get; }
    public string TypeName { get; }
    public string Namespace { get; }
    public StackFrameKind FrameKind { get; }
    public bool HiddenWithWarning { get; }
    public uint JmcMetadataToken { get; }

    /// <summary>The frame's pinned values as shown beside it; null when it has none.</summary>
    public string ExtraPresentation { get; set; }
  }
}
