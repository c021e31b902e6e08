/*
 * Defines a plain request value of two ints, a frame index and a thread index. It has no RdId and
 * no bindable children, so it travels as bare data. Read and Write handle FrameIndex and then
 * ThreadIndex. Equality and hashing compare exactly those two numbers, so two separately built
 * requests with the same indices count as equal.
 */
using JetBrains.Annotations;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Util;
using JetBrains.Serialization;
using System;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Diagnostics;
using JetBrains.Platform.RdFramework;
using JetBrains.Platform.RdFramework.Base;
using JetBrains.Platform.RdFramework.Impl;
using JetBrains.Platform.RdFramework.Tasks;
using JetBrains.Platform.RdFramework.Util;
using JetBrains.Platform.RdFramework.Text;

// ReSharper disable RedundantNameQualifier
// ReSharper disable InconsistentNaming
// ReSharper disable CheckNamespace
// ReSharper disable UnusedParameter.Local
// ReSharper disable RedundantOverridenMember

namespace JetBrains.Rider.Model.Unity
{
  public sealed class ProfilerSnapshotRequest : IPrintable, IEquatable<ProfilerSnapshotRequest>
  {
    #region Constants, Statics and Descriptors
    
    /// <summary>
    /// No range checks are made here or in the constructor, so negative or out-of-range indices
    /// pass through unchanged.
    /// </summary>
    public static CtxReadDelegate<ProfilerSnapshotRequest> Read = (SerializationCtx ctx, UnsafeReader reader) => 
    {
      var frameIndex = reader.ReadInt();
      var threadIndex = reader.ReadInt();
      return new ProfilerSnapshotRequest(frameIndex, threadIndex);
    };
    
    public static CtxWriteDelegate<ProfilerSnapshotRequest> Write = (SerializationCtx ctx, UnsafeWriter writer, ProfilerSnapshotRequest value) => 
    {
      writer.Write(value.FrameIndex);
      writer.Write(value.ThreadIndex);
    };
    #endregion
    
    #region Properties
    
    public int FrameIndex { get; private set; }
    
    public int ThreadIndex { get; private set; }
    #endregion
    
    #region Primary methods
    
    public ProfilerSnapshotRequest(int frameIndex, int threadIndex)
    {
      this.FrameIndex = frameIndex;
      this.ThreadIndex = threadIndex;
    }
    /// <summary>
    /// Lets callers write var (frame, thread) = request. The outputs follow the constructor's
    /// parameter order.
    /// </summary>
    public void Deconstruct(out int frameIndex, out int threadIndex)
    {
      frameIndex = FrameIndex;
      threadIndex = ThreadIndex;
    }
    
    public override string ToString()
    {
      var sb = new SingleLinePrettyPrinter();
      Print(sb);
      return sb.ToString();
    }
    
    public void Print(PrettyPrinter printer)
    {
      printer.Println("ProfilerSnapshotRequest (");
      using (printer.IndentCookie())
      {
        printer.Print("frameIndex = "); FrameIndex.PrintEx(printer); printer.Println();
        printer.Print("threadIndex = "); ThreadIndex.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    #endregion
    
    #region Equals
    
    public override bool Equals(object obj) 
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      // An exact type comparison. Because the class is sealed, it only rejects objects of other
      // types before the cast below.
      if (obj.GetType() != this.GetType()) return false;
      return Equals((ProfilerSnapshotRequest) obj);
    }
    
    public bool Equals(ProfilerSnapshotRequest other)
    {
      if (ReferenceEquals(null, other)) return false;
      if (ReferenceEquals(this, other)) return true;
      return FrameIndex == other.FrameIndex && ThreadIndex == other.ThreadIndex;
    }
    
    /// <summary>
    /// Combines the two fields with a multiply-by-31 scheme, so requests that are equal under
    /// Equals get the same hash. For FrameIndex 2 and ThreadIndex 5, since an int hashes to itself,
    /// the hash goes from 0 to 0*31+2 = 2, then to 2*31+5 = 67. The unchecked block keeps the
    /// arithmetic wrapping even if the project compiles with overflow checking.
    /// </summary>
    public override int GetHashCode()
    {
      unchecked
      {
        var hash = 0;
        hash = (hash * 31) + FrameIndex.GetHashCode();
        hash = (hash * 31) + ThreadIndex.GetHashCode();
        return hash;
      }
    }
    #endregion
  }
}
