using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Collections;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Util;
using JetBrains.Serialization;

namespace JetBrains.Rider.Model.Unity.BackendUnity
{
  /// <summary>
  /// One thread's profiler data for a single frame. Marker names are kept apart from the samples
  /// and paired by id.
  /// </summary>
  public sealed class UnityProfilerSnapshot : IPrintable, IEquatable<UnityProfilerSnapshot>
  {
    public int FrameIndex { get; private set; }
    
    public double StartTimeMs { get; private set; }
    
    public float FrameTimeMs { get; private set; }
    
    public int ThreadIndex { get; private set; }
    
    [NotNull] public string ThreadName { get; private set; }
    
    [NotNull] public List<MarkerToNamePair> MarkerIdToName { get; private set; }
    
    [NotNull] public List<SampleInfo> Samples { get; private set; }
    
    [NotNull] public UnityProfilerSnapshotStatus Status { get; private set; }
    
    /// <summary>
    /// The lists are stored as given, not copied. Later changes by the caller show through this
    /// instance and change its equality and hash. A null reference argument throws
    /// ArgumentNullException.
    /// </summary>
    public UnityProfilerSnapshot(int frameIndex, double startTimeMs, float frameTimeMs, int threadIndex, [NotNull] string threadName, [NotNull] List<MarkerToNamePair> markerIdToName, [NotNull] List<SampleInfo> samples, [NotNull] UnityProfilerSnapshotStatus status)
    {
      if (threadName == null) throw new System.ArgumentNullException("threadName");
      if (markerIdToName == null) throw new System.ArgumentNullException("markerIdToName");
      if (samples == null) throw new System.ArgumentNullException("samples");
      // Status is a reference type, so it gets the same null check as the lists and the name.
      if (status == null) throw new System.ArgumentNullException("status");
      FrameIndex = frameIndex;
      StartTimeMs = startTimeMs;
      FrameTimeMs = frameTimeMs;
      ThreadIndex = threadIndex;
      ThreadName = threadName;
      MarkerIdToName = markerIdToName;
      Samples = samples;
      Status = status;
    }
    
    /// <summary>
    /// Lets callers unpack all eight fields with tuple syntax, in constructor order.
    /// </summary>
    public void Deconstruct(out int frameIndex, out double startTimeMs, out float frameTimeMs, out int threadIndex, [NotNull] out string threadName, [NotNull] out List<MarkerToNamePair> markerIdToName, [NotNull] out List<SampleInfo> samples, [NotNull] out UnityProfilerSnapshotStatus status)
    {
      frameIndex = FrameIndex;
      startTimeMs = StartTimeMs;
      frameTimeMs = FrameTimeMs;
      threadIndex = ThreadIndex;
      threadName = ThreadName;
      markerIdToName = MarkerIdToName;
      samples = Samples;
      status = Status;
    }
    
    public override bool Equals(object obj)
    {
      if (obj == null) return false;
      if (ReferenceEquals(this, obj)) return true;
      // The exact type check keeps equality symmetric even though the class is sealed.
      return obj.GetType() == GetType() && Equals((UnityProfilerSnapshot) obj);
    }
    
    public bool Equals(UnityProfilerSnapshot other)
    {
      if (other == null) return false;
      if (ReferenceEquals(this, other)) return true;
      // Lists are compared element by element in order, so the same markers or samples in a
      // different order make two snapshots unequal. Times use exact floating-point equality.
      return FrameIndex == other.FrameIndex && StartTimeMs == other.StartTimeMs && FrameTimeMs == other.FrameTimeMs && ThreadIndex == other.ThreadIndex && ThreadName == other.ThreadName && MarkerIdToName.SequenceEqual(other.MarkerIdToName) && Samples.SequenceEqual(other.Samples) && Equals(Status, other.Status);
    }
    
    override public int GetHashCode()
    {
      unchecked
      {
        var hash = 0;
        // Each field is folded in as hash * 31 + field. For example, starting from 0 with
        // FrameIndex 2 gives 2, then 2 * 31 + h(StartTimeMs) = 62 + h. The unchecked block lets
        // large values wrap instead of throwing.
        hash = (hash * 31) + FrameIndex.GetHashCode();
        hash = (hash * 31) + StartTimeMs.GetHashCode();
        hash = (hash * 31) + FrameTimeMs.GetHashCode();
        hash = (hash * 31) + ThreadIndex.GetHashCode();
        hash = (hash * 31) + ThreadName.GetHashCode();
        // Content hashes of the lists keep GetHashCode consistent with the ordered SequenceEqual
        // used in Equals. A reference hash here would give equal snapshots different hashes.
        hash = (hash * 31) + MarkerIdToName.ContentHashCode();
        hash = (hash * 31) + Samples.ContentHashCode();
        hash = (hash * 31) + Status.GetHashCode();
        return hash;
      }
    }
    
    public void Print(PrettyPrinter printer)
    {
      printer.Println("UnityProfilerSnapshot (");
      // The cookie restores the indent when disposed, so the closing parenthesis lines up with the
      // opening line.
      using (printer.IndentCookie()) 
      {
        printer.Print("frameIndex = "); FrameIndex.PrintEx(printer); printer.Println();
        printer.Print("startTimeMs = "); StartTimeMs.PrintEx(printer); printer.Println();
        printer.Print("frameTimeMs = "); FrameTimeMs.PrintEx(printer); printer.Println();
        printer.Print("threadIndex = "); ThreadIndex.PrintEx(printer); printer.Println();
        printer.Print("threadName = "); ThreadName.PrintEx(printer); printer.Println();
        printer.Print("markerIdToName = "); MarkerIdToName.PrintEx(printer); printer.Println();
        printer.Print("samples = "); Samples.PrintEx(printer); printer.Println();
        printer.Print("status = "); Status.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    
    /// <summary>
    /// Reuses Print with a single-line printer, so the text follows the same field order as the
    /// multi-line form.
    /// </summary>
    override public string ToString()
    {
      var printer = new SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }
    
    /// <summary>
    /// Fields are read in exactly the order Write emits them: int, double, float, int, string,
    /// marker list, sample list, status. Any change to one side must be mirrored in the other, or
    /// every later field is decoded from the wrong bytes.
    /// </summary>
    public static CtxReadDelegate<UnityProfilerSnapshot> Read = (ctx, reader) => 
    {
      var frameIndex = reader.ReadInt();
      var startTimeMs = reader.ReadDouble();
      var frameTimeMs = reader.ReadFloat();
      var threadIndex = reader.ReadInt();
      var threadName = reader.ReadString();
      var markerIdToName = ReadMarkerToNamePairList.Invoke(ctx, reader);
      var samples = ReadSampleInfoList.Invoke(ctx, reader);
      var status = UnityProfilerSnapshotStatus.Read.Invoke(ctx, reader);
      return new UnityProfilerSnapshot(frameIndex, startTimeMs, frameTimeMs, threadIndex, threadName, markerIdToName, samples, status);
    };
    
    /// <summary>
    /// Write order must stay in step with Read above. The two ends of the connection must also
    /// agree on this layout.
    /// </summary>
    public static CtxWriteDelegate<UnityProfilerSnapshot> Write = (ctx, writer, value) => 
    {
      writer.Write(value.FrameIndex);
      writer.Write(value.StartTimeMs);
      writer.Write(value.FrameTimeMs);
      writer.Write(value.ThreadIndex);
      writer.Write(value.ThreadName);
      WriteMarkerToNamePairList.Invoke(ctx, writer, value.MarkerIdToName);
      WriteSampleInfoList.Invoke(ctx, writer, value.Samples);
      UnityProfilerSnapshotStatus.Write.Invoke(ctx, writer, value.Status);
    };
    
    /// <summary>
    /// These list serializers are referenced inside the Read and Write lambdas only when those run,
    /// not when this class is initialised, so declaring them after Read and Write is fine.
    /// </summary>
    public static CtxReadDelegate<List<MarkerToNamePair>> ReadMarkerToNamePairList = SerializersEx.List(MarkerToNamePair.Read);
    
    public static CtxWriteDelegate<List<MarkerToNamePair>> WriteMarkerToNamePairList = SerializersEx.List(MarkerToNamePair.Write);
    
    public static CtxReadDelegate<List<SampleInfo>> ReadSampleInfoList = SerializersEx.List(SampleInfo.Read);
    
    public static CtxWriteDelegate<List<SampleInfo>> WriteSampleInfoList = SerializersEx.List(SampleInfo.Write);
  }
}
namespace JetBrains.Rider.Model.Unity
{
  /// <summary>
  /// Edit or Play Mode log event
  /// </summary>
  public enum LogEventMode
  {
    /// <summary>
    /// Edit Mode log event
    /// </summary>
    Edit = 0,
    
    /// <summary>
    /// Play Mode log event
    /// </summary>
    Play = 1,
  }
}
namespace JetBrains.Rider.Model.Unity
{
  /// <summary>
  /// Log event types
  /// </summary>
  public enum LogEventType
  {
    /// <summary>
    /// Enum values here and below are exchanged as numbers between the two editors. Renumbering or
    /// reordering members changes their meaning on the other side.
    /// </summary>
    Error = 0,
    
    Warning = 1,
    
    Message = 2,
  }
}
namespace JetBrains.Rider.Model.Unity
{
  /// <summary>
  /// How the engine editor handles script changes that arrive while Play Mode is active.
  /// </summary>
  public enum ScriptCompilationDuringPlay
  {
    /// <summary>
    /// <p>Recompile scripts while in Play Mode but continue gameplay.</p>
    /// <p>Gameplay continues after recompilation with some limitations, such as not possible to add scripts. Requires <c>Domain Reloads</c>, not compatible with <c>Enter Play Mode Options</c>. Enabled by default.</p>
    /// </summary>
    RecompileAndContinuePlaying = 0,
    
    /// <summary>
    /// <p>Wait until Play Mode exits before recompiling during Play Mode.</p>
    /// <p>Playing waits until Exit Play Mode is used, then recompiling starts and Begin Play Mode continues play. Requires <c>Domain Reloads</c>, not compatible with <c>Enter Play Mode Options</c>. Use this if you want a stable gameplay environment.</p>
    /// </summary>
    RecompileAfterFinishedPlaying = 1,
    
    /// <summary>
    /// <p>Stop Play Mode after the current <c>Update()</c> cycle if a recompilation is needed.</p>
    /// <p>Exit Play Mode during Update() cycle, then recompile scripts. Compatible with <c>Enter Play Mode Options</c> (Domain Reloading off).</p>
    /// </summary>
    StopPlayingAndRecompile = 2,
  }
}
namespace JetBrains.Rider.Model.Unity
{
  /// <summary>
  /// States of profiler snapshot data as seen by the consumer, from disabled through to up to date.
  /// </summary>
  public enum SnapshotStatus
  {
    Disabled = 0,
    
    NoSnapshotDataAvailable = 1,
    
    HasNewSnapshotDataToFetch = 2,
    
    SnapshotDataFetchingInProgress = 3,
    
    SnapshotDataIsUpToDate = 4,
  }
}
namespace JetBrains.Rider.Model.Unity
{
  /// <summary>
  /// Current Unity Editor state
  /// </summary>
  public enum UnityEditorState
  {
    /// <summary>
    /// Connection lost
    /// </summary>
    Disconnected = 0,
    
    /// <summary>
    /// Not playing
    /// </summary>
    Idle = 1,
    
    /// <summary>
    /// Play Mode is active
    /// </summary>
    Play = 2,
    
    /// <summary>
    /// Paused in Play Mode
    /// </summary>
    Pause = 3,
    
    /// <summary>
    /// The editor is reloading or refreshing assets, which is different from Idle and Play.
    /// </summary>
    Refresh = 4,
  }
}
namespace JetBrains.Rider.Model.Unity.BackendUnity
{
  /// <summary>
  /// Represents an Animator usage type
  /// </summary>
  public enum AnimatorUsageType
  {
    /// <summary>
    /// Whether a usage points at a single state or at a whole state machine.
    /// </summary>
    State = 0,
    
    StateMachine = 1,
  }
}
namespace JetBrains.Rider.Model.Unity.BackendUnity
{
  /// <summary>
  /// Force and Normal both go through the editor's own checks, unlike ForceRequestScriptReload.
  /// </summary>
  public enum RefreshType
  {
    /// <summary>
    /// Do not check anything on the Unity Editor side, just request the script reload
    /// </summary>
    ForceRequestScriptReload = 0,
    
    /// <summary>
    /// Refresh even when the editor might otherwise skip it.
    /// </summary>
    Force = 1,
    
    Normal = 2,
  }
}
namespace JetBrains.Rider.Model.Unity.BackendUnity
{
  /// <summary>
  /// Result or progress of a single test. Pending and Running come before one of the final
  /// outcomes.
  /// </summary>
  public enum Status
  {
    Pending = 0,
    
    Running = 1,
    
    Inconclusive = 2,
    
    Ignored = 3,
    
    Success = 4,
    
    Failure = 5,
  }
}
namespace JetBrains.Rider.Model.Unity.BackendUnity
{
  /// <summary>
  /// Test mode can be "Edit" or "Play" or "Both"
  /// </summary>
  public enum TestMode
  {
    /// <summary>
    /// Specify that the tests should be run in Edit and Play mode.
    /// </summary>
    Both = 0,
    
    /// <summary>
    /// Specify that the tests should be run in Edit mode.
    /// </summary>
    Edit = 1,
    
    /// <summary>
    /// Specify that the tests should be run in Play mode.
    /// </summary>
    Play = 2,
  }
}
namespace JetBrains.Rider.Model.Unity.FrontendBackend
{
  /// <summary>
  /// Represents a shader API.
  /// </summary>
  public enum RdShaderApi
  {
    /// <summary>
    /// <see href="https://docs.microsoft.com/en-us/windows/desktop/direct3d11/overviews-direct3d-11-devices-downlevel-intro">Microsoft Direct3D 11</see>.
    /// </summary>
    D3D11 = 0,
    
    /// <summary>
    /// <p><see href="https://www.khronos.org/opengl/">OpenGL</see>, as used in Windows or Linux Desktop.</p>
    /// <p>Also referenced as <c>GLSL</c>, which stands for OpenGL Shading Language.</p>
    /// </summary>
    GlCore = 1,
    
    /// <summary>
    /// <p><see href="https://www.khronos.org/opengles/">OpenGL ES 2.0</see>, as used on iOS or Android.</p>
    /// <p>Also referenced as <c>GLES</c>.</p>
    /// </summary>
    GlEs = 2,
    
    /// <summary>
    /// <p><see href="https://www.khronos.org/opengles/">OpenGL ES 3.0</see>, as used on iOS or Android.</p>
    /// </summary>
    GlEs3 = 3,
    
    /// <summary>
    /// <see href="https://developer.apple.com/library/archive/documentation/Miscellaneous/Conceptual/MetalProgrammingGuide/Introduction/Introduction.html#//apple_ref/doc/uid/TP40014221-CH1-SW1">Metal API</see>, as used on iOS and macOS.
    /// </summary>
    Metal = 4,
    
    /// <summary>
    /// <see href="https://www.khronos.org/vulkan/">Vulkan</see>, a new generation graphics and compute API.
    /// </summary>
    Vulkan = 5,
    
    /// <summary>
    /// Subset of Direct3D 11 for Windows Phone.
    /// </summary>
    D3D11L9X = 6,
  }
}
namespace JetBrains.Rider.Model.Unity.FrontendBackend
{
  /// <summary>
  /// The broad target class a shader is compiled for.
  /// </summary>
  public enum RdShaderPlatform
  {
    Desktop = 0,
    
    Mobile = 1,
  }
}
namespace JetBrains.Rider.Model.Unity.FrontendBackend
{
  /// <summary>
  /// Selects which kind of compilation path a shader uses.
  /// </summary>
  public enum RdUrtCompilationMode
  {
    Compute = 0,
    
    Hardware = 1,
  }
}
namespace JetBrains.Rider.Model.Unity.FrontendBackend
{
  /// <summary>
  /// Because one of the interactions can show one widget, another can remove it, etc., we should distinguish them for error reporting and parallelism prohibition.
  /// </summary>
  public enum ShaderVariantInteractionOrigin
  {
    /// <summary>
    /// Each origin is tracked separately so that interactions from different sources can be told
    /// apart.
    /// </summary>
    Widget = 0,
    
    CodeVision = 1,
    
    QuickFix = 2,
  }
}
namespace JetBrains.Rider.Model.Unity.FrontendBackend
{
  /// <summary>
  /// NUnit runs tests outside the engine editor. The other three choose engine test modes, matching
  /// TestMode.
  /// </summary>
  public enum UnitTestLaunchPreference
  {
    NUnit = 0,
    
    EditMode = 1,
    
    PlayMode = 2,
    
    Both = 3,
  }
}
namespace JetBrains.Rider.Model.Unity.FrontendBackend
{
  /// <summary>
  /// Represents a Unity package source to distinguish Built-In from Registry, Embedded, Local, LocalTarball, and Git.
  /// <see href="https://github.com/Unity-Technologies/UnityCsReference/blob/bf3cb72e87e944760814fde85165243bf28a2a33/Editor/Mono/PackageManager/PackageInfo.bindings.cs#L46-L55">PackageSource</see>
  /// </summary>
  public enum UnityPackageSource
  {
    /// <summary>
    /// Indicates a Unity package has an unknown source. A default value with 0 is reserved for interop purpose with Unity.
    /// </summary>
    Unknown = 0,
    
    /// <summary>
    /// Represents a package that is located in Unity Editor.
    /// </summary>
    BuiltIn = 1,
    
    /// <summary>
    /// Represents a package that is retrieved from the Unity Package Manager (UPM) registry.
    /// </summary>
    Registry = 2,
    
    /// <summary>
    /// Indicates a package embedded to the project.
    /// </summary>
    Embedded = 3,
    
    /// <summary>
    /// Indicates a package on the system but not in the project.
    /// </summary>
    Local = 4,
    
    /// <summary>
    /// Indicates a package as a packed NPM package file such as .tgz package on the system but not in the project.
    /// </summary>
    LocalTarball = 5,
    
    /// <summary>
    /// Represents a package that is downloaded on the fly from a Git repository.
    /// </summary>
    Git = 6,
  }
}
