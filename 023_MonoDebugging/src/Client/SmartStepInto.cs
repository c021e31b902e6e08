/*
 * Carries the data for smart step into: an ordered route of call sites and an info object around
 * it. Each route element holds the callee identifier, metadata token, offset, call type, display
 * text and document offsets. The info object names the current and target positions in the route,
 * plus the callee method's token, identifier and maximum IL offset. Info objects never change
 * after construction, and WithTargetIndex and GetSubInfo return new ones that keep the callee
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils.CodeTextWriter;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Client
{
  public class SmartStepIntoInfo
  {
    public int CurrentIndex { get; }

    public int TargetIndex { get; }

    public List<SmartStepIntoElement> Route { get; }
    
    public uint CalleeMethodToken { get; }
    public string CalleeMethodIdentifier { get; }
    public uint CalleeMethodMaxIlOffset { get; }

    public SmartStepIntoInfo(int currentIndex, int targetIndex, List<SmartStepIntoElement> route, uint calleeMethodToken, string calleeMethodIdentifier, uint calleeMethodMaxIlOffset)
    {
      CurrentIndex = currentIndex;
      TargetIndex = targetIndex;
      Route = route;
      CalleeMethodToken = calleeMethodToken;
      CalleeMethodIdentifier = calleeMethodIdentifier;
      CalleeMethodMaxIlOffset = calleeMethodMaxIlOffset;
    }

    public SmartStepIntoInfo WithTargetIndex(int index)
    {
      // Passes the same Route list instance, so the new info and this one share it.
      return new SmartStepIntoInfo(CurrentIndex, index, Route, CalleeMethodToken, CalleeMethodIdentifier, CalleeMethodMaxIlOffset);
    }

    public SmartStepIntoInfo GetSubInfo(int from, int size)
    {
      // The target index is rebased to the slice: with from 3 and TargetIndex 5, the sub info
      // targets index 2. CurrentIndex is kept unchanged, and the slice is a separate list.
      return new SmartStepIntoInfo(CurrentIndex, TargetIndex - from, Route.GetRange(from, size).ToList(), CalleeMethodToken, CalleeMethodIdentifier, CalleeMethodMaxIlOffset);
    }
  }

  public class SmartStepIntoElement
  {
    public SmartStepIntoElement(string identifier, uint metadataToken, long offset, CallType callType)
    {
      Identifier = identifier;
      MetadataToken = metadataToken;
      Offset = offset;
      CallType = callType;

      // -1 means the document offsets are not set yet; their public setters fill them in later.
      DocumentStartOffset = -1;
      DocumentEndOffset = -1;
    }
    
    public static SmartStepIntoElement FromMethodSpecification(MethodSpecification method, long offset)
    {
      var sb = new SmartStepIntoElement(method.Method.GetMethodIdentifierForSmartStepInto(), ((IMetadataEntity) method.Method).Token.Value, offset, method.ToCallType());
      
      // The text has the form C::M(A, B). Each parameter shows its type info's name, or a
      // CLR-style formatted type name when no type info is found.
      sb.Presentation = ((IMetadataTypeMember) method.OwnerType.Type).Name + "::" +
                        ((IMetadataTypeMember) method.Method).Name + "(" +
                        string.Join(", ", method.Method.Parameters.Select(parameter =>
                        {
                          return ((IMetadataTypeMember) parameter.Type.GetTypeInfoForMetadataType())?.Name ?? parameter.Type.FormatTypeNameClrStyle();
                        })) + ")";
      
      return sb;
    }

    public string Identifier { get; }
    public uint MetadataToken { get; }
    public long Offset { get; }
    public CallType CallType { get; }

    public string Presentation { get; set; }

    public int DocumentStartOffset { get; set; }
    public int DocumentEndOffset { get; set; }
  }
}
