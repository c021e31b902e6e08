/*
 * Defines immutable records that two processes exchange over the Rd protocol: profiling options, a
 * request to run a named method and its result, details of a running Unity application, and the
 * status of a profiler snapshot. It also defines one live settings object that holds a reactive
 * property and a signal. Each record has static Read and Write delegates that move its fields one
 * after another. Read must consume fields in exactly the order Write emits them, or every field
 * after the first mismatch is misread. Records compare field by field, hash with a multiply-by-31
 * scheme, and print through PrettyPrinter, with ToString reusing Print.
 */
#region Generated Code
using System;
using JetBrains.Collections;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Tasks;
using JetBrains.Rd.Util;
using JetBrains.Serialization;
using JetBrains.Util;
using JetBrains.Annotations;
using System.Reflection;
using System.Collections.Generic;

// ReSharper disable InconsistentNaming

namespace JetBrains.Rider.Model.Unity
{
  /// <summary>
  /// Immutable record of three profiling options: two flags and a required path string, with value
  /// equality so copies received from the wire compare equal to local ones.
  /// </summary>
  public sealed class ProfilingData : IPrintable, IEquatable<ProfilingData>
  {
    
    public bool EnterPlayMode { get; private set; }
    [NotNull] public string UnityProfilerApiPath { get; private set; }
    public bool NeedRestartScripts { get; private set; }
    
    public ProfilingData(bool enterPlayMode, [NotNull] string unityProfilerApiPath, bool needRestartScripts)
    {
      // Only the string needs a guard because the flags are value types. Read passes the decoded
      // string straight in, so a null arriving from the wire fails here rather than later.
      if (unityProfilerApiPath == null) throw new ArgumentNullException("unityProfilerApiPath");
      
      EnterPlayMode = enterPlayMode;
      UnityProfilerApiPath = unityProfilerApiPath;
      NeedRestartScripts = needRestartScripts;
    }
    /// <summary>
    /// Enables positional deconstruction, such as var (play, path, restart) = data, in the same
    /// order as the constructor parameters.
    /// </summary>
    public void Deconstruct(out bool enterPlayMode, [NotNull] out string unityProfilerApiPath, out bool needRestartScripts)
    {
      enterPlayMode = EnterPlayMode;
      unityProfilerApiPath = UnityProfilerApiPath;
      needRestartScripts = NeedRestartScripts;
    }
    
    
    /// <summary>
    /// Reads a bool, then a string, then a bool, mirroring Write exactly. Changing one side without
    /// the other shifts every following field for the peer.
    /// </summary>
    public static CtxReadDelegate<ProfilingData> Read = (ctx, reader) =>
    {
      var enterPlayMode = reader.ReadBool();
      var unityProfilerApiPath = reader.ReadString();
      var needRestartScripts = reader.ReadBool();
      return new ProfilingData(enterPlayMode, unityProfilerApiPath, needRestartScripts);
    };
    
    /// <summary>
    /// The value must not be null, since its properties are read directly with no check.
    /// </summary>
    public static CtxWriteDelegate<ProfilingData> Write = (ctx, writer, value) =>
    {
      writer.Write(value.EnterPlayMode);
      writer.Write(value.UnityProfilerApiPath);
      writer.Write(value.NeedRestartScripts);
    };
    
    
    /// <summary>
    /// Requires the exact runtime type before delegating to the typed overload. Because the class
    /// is sealed, this accepts only another ProfilingData.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != this.GetType()) return false;
      return Equals((ProfilingData) obj);
    }
    public bool Equals(ProfilingData other)
    {
      if (ReferenceEquals(null, other)) return false;
      if (ReferenceEquals(this, other)) return true;
      // String == compares contents, so two separately decoded but identical paths are equal.
      return EnterPlayMode == other.EnterPlayMode && UnityProfilerApiPath == other.UnityProfilerApiPath && NeedRestartScripts == other.NeedRestartScripts;
    }
    public override int GetHashCode()
    {
      // Unchecked lets the repeated multiply-by-31 wrap around instead of throwing
      // OverflowException in a checked build. The result is ((0*31 + h1)*31 + h2)*31 + h3. With
      // EnterPlayMode true (hash 1), a path hash p and NeedRestartScripts false (hash 0), that
      // gives 961 + 31p.
      unchecked
      {
        var hash = 0;
        hash = hash * 31 + EnterPlayMode.GetHashCode();
        // On .NET Core, string hashes are randomized per process, so this hash is only meaningful
        // inside one process and must not be stored or sent to the peer.
        hash = hash * 31 + UnityProfilerApiPath.GetHashCode();
        hash = hash * 31 + NeedRestartScripts.GetHashCode();
        return hash;
      }
    }
    /// <summary>
    /// Writes a header line, then one indented name = value line per field; disposing the indent
    /// cookie restores the previous indentation before the closing parenthesis.
    /// </summary>
    public void Print(PrettyPrinter printer)
    {
      printer.Println("ProfilingData (");
      using (printer.IndentCookie())
      {
        printer.Print("enterPlayMode = "); EnterPlayMode.PrintEx(printer); printer.Println();
        printer.Print("unityProfilerApiPath = "); UnityProfilerApiPath.PrintEx(printer); printer.Println();
        printer.Print("needRestartScripts = "); NeedRestartScripts.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    /// <summary>
    /// Runs the same Print logic against a single-line printer so the textual form stays identical
    /// in structure to the multi-line one.
    /// </summary>
    public override string ToString()
    {
      var printer = new SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }
  }
  /// <summary>
  /// Identifies a method to run by three required strings: assembly, type and method name. All
  /// three are rejected when null, both when built locally and when read from the wire.
  /// </summary>
  public sealed class RunMethodData : IPrintable, IEquatable<RunMethodData>
  {
    
    public RunMethodData([NotNull] string assemblyName, [NotNull] string typeName, [NotNull] string methodName)
    {
      if (assemblyName == null) throw new ArgumentNullException("assemblyName");
      if (typeName == null) throw new ArgumentNullException("typeName");
      if (methodName == null) throw new ArgumentNullException("methodName");
      
      AssemblyName = assemblyName;
      TypeName = typeName;
      MethodName = methodName;
    }
    public void Deconstruct([NotNull] out string assemblyName, [NotNull] out string typeName, [NotNull] out string methodName)
    {
      assemblyName = AssemblyName;
      typeName = TypeName;
      methodName = MethodName;
    }
    
    
    /// <summary>
    /// Wire order is assembly, type, then method. It is set here and in Write, not by where the
    /// properties are declared further down.
    /// </summary>
    public static CtxReadDelegate<RunMethodData> Read = (ctx, reader) =>
    {
      var assemblyName = reader.ReadString();
      var typeName = reader.ReadString();
      var methodName = reader.ReadString();
      return new RunMethodData(assemblyName, typeName, methodName);
    };
    
    public static CtxWriteDelegate<RunMethodData> Write = (ctx, writer, value) =>
    {
      writer.Write(value.AssemblyName);
      writer.Write(value.TypeName);
      writer.Write(value.MethodName);
    };
    /// <summary>
    /// Properties have private setters, and only the constructor assigns them, so an instance never
    /// changes after construction.
    /// </summary>
    [NotNull] public string AssemblyName { get; private set; }
    [NotNull] public string TypeName { get; private set; }
    [NotNull] public string MethodName { get; private set; }
    
    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != this.GetType()) return false;
      return Equals((RunMethodData) obj);
    }
    public bool Equals(RunMethodData other)
    {
      if (ReferenceEquals(null, other)) return false;
      if (ReferenceEquals(this, other)) return true;
      // Each name is matched exactly and case-sensitively, because string == is an ordinal
      // comparison.
      return AssemblyName == other.AssemblyName && TypeName == other.TypeName && MethodName == other.MethodName;
    }
    public override int GetHashCode()
    {
      unchecked
      {
        var hash = 0;
        // Same layout as the other records: the field order here decides the hash, so reordering
        // changes hash values but not equality.
        hash = hash * 31 + AssemblyName.GetHashCode();
        hash = hash * 31 + TypeName.GetHashCode();
        hash = hash * 31 + MethodName.GetHashCode();
        return hash;
      }
    }
    public void Print(PrettyPrinter printer)
    {
      printer.Println("RunMethodData (");
      using (printer.IndentCookie())
      {
        printer.Print("assemblyName = "); AssemblyName.PrintEx(printer); printer.Println();
        printer.Print("typeName = "); TypeName.PrintEx(printer); printer.Println();
        printer.Print("methodName = "); MethodName.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    public override string ToString()
    {
      var printer = new SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }
  }
  /// <summary>
  /// Outcome of running a method: a success flag plus a message and a stack trace. Both strings are
  /// mandatory, so a sender must supply a string even when it has nothing to report.
  /// </summary>
  public sealed class RunMethodResult : IPrintable, IEquatable<RunMethodResult>
  {
    
    public RunMethodResult(bool success, [NotNull] string message, [NotNull] string stackTrace)
    {
      if (message == null) throw new ArgumentNullException("message");
      if (stackTrace == null) throw new ArgumentNullException("stackTrace");
      
      Success = success;
      Message = message;
      StackTrace = stackTrace;
    }
    public void Deconstruct(out bool success, [NotNull] out string message, [NotNull] out string stackTrace)
    {
      success = Success;
      message = Message;
      stackTrace = StackTrace;
    }
    
    
    /// <summary>
    /// Decodes the flag first and then the two strings, matching the order Write emits.
    /// </summary>
    public static CtxReadDelegate<RunMethodResult> Read = (ctx, reader) =>
    {
      var success = reader.ReadBool();
      var message = reader.ReadString();
      var stackTrace = reader.ReadString();
      return new RunMethodResult(success, message, stackTrace);
    };
    
    public static CtxWriteDelegate<RunMethodResult> Write = (ctx, writer, value) =>
    {
      writer.Write(value.Success);
      writer.Write(value.Message);
      writer.Write(value.StackTrace);
    };
    
    public bool Success { get; private set; }
    [NotNull] public string Message { get; private set; }
    [NotNull] public string StackTrace { get; private set; }
    
    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != this.GetType()) return false;
      return Equals((RunMethodResult) obj);
    }
    public bool Equals(RunMethodResult other)
    {
      if (ReferenceEquals(null, other)) return false;
      if (ReferenceEquals(this, other)) return true;
      // Two results are equal only when the flag and both texts match exactly, including any
      // whitespace inside the stack trace.
      return Success == other.Success && Message == other.Message && StackTrace == other.StackTrace;
    }
    public override int GetHashCode()
    {
      unchecked
      {
        var hash = 0;
        hash = hash * 31 + Success.GetHashCode();
        hash = hash * 31 + Message.GetHashCode();
        hash = hash * 31 + StackTrace.GetHashCode();
        return hash;
      }
    }
    public void Print(PrettyPrinter printer)
    {
      printer.Println("RunMethodResult (");
      using (printer.IndentCookie())
      {
        printer.Print("success = "); Success.PrintEx(printer); printer.Println();
        printer.Print("message = "); Message.PrintEx(printer); printer.Println();
        printer.Print("stackTrace = "); StackTrace.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    public override string ToString()
    {
      var printer = new SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }
  }
  /// <summary>
  /// Details of a Unity application. The application path, contents path and version are required,
  /// while the editor log path, player log path and process id may be absent.
  /// </summary>
  public sealed class UnityApplicationData : IPrintable, IEquatable<UnityApplicationData>
  {
    
    public UnityApplicationData([NotNull] string applicationPath, [NotNull] string applicationContentsPath, [NotNull] string applicationVersion, [CanBeNull] string editorLogPath, [CanBeNull] string playerLogPath, [CanBeNull] int? unityProcessId)
    {
      if (applicationPath == null) throw new ArgumentNullException("applicationPath");
      if (applicationContentsPath == null) throw new ArgumentNullException("applicationContentsPath");
      if (applicationVersion == null) throw new ArgumentNullException("applicationVersion");
      
      ApplicationPath = applicationPath;
      ApplicationContentsPath = applicationContentsPath;
      ApplicationVersion = applicationVersion;
      EditorLogPath = editorLogPath;
      PlayerLogPath = playerLogPath;
      UnityProcessId = unityProcessId;
    }
    public void Deconstruct([NotNull] out string applicationPath, [NotNull] out string applicationContentsPath, [NotNull] out string applicationVersion, [CanBeNull] out string editorLogPath, [CanBeNull] out string playerLogPath, [CanBeNull] out int? unityProcessId)
    {
      applicationPath = ApplicationPath;
      applicationContentsPath = ApplicationContentsPath;
      applicationVersion = ApplicationVersion;
      editorLogPath = EditorLogPath;
      playerLogPath = PlayerLogPath;
      unityProcessId = UnityProcessId;
    }
    [NotNull] public string ApplicationPath { get; private set; }
    [NotNull] public string ApplicationContentsPath { get; private set; }
    [NotNull] public string ApplicationVersion { get; private set; }
    [CanBeNull] public string EditorLogPath { get; private set; }
    [CanBeNull] public string PlayerLogPath { get; private set; }
    [CanBeNull] public int? UnityProcessId { get; private set; }
    
    /// <summary>
    /// Wraps the plain string and int readers so an optional value can decode as null. The Write
    /// side uses the matching NullableClass and NullableStruct wrappers, so both agree on how
    /// absence is encoded.
    /// </summary>
    public static CtxReadDelegate<string> ReadStringNullable = SerializersEx.NullableClass<string>(Serializers.ReadString);
    public static CtxReadDelegate<int?> ReadIntNullable = SerializersEx.NullableStruct<int>(Serializers.ReadInt);
    
    /// <summary>
    /// The three required strings use the plain reader, and the optional ones use the nullable
    /// wrappers. Swapping a plain serializer for a nullable one on only one side breaks the stream
    /// from that field onward.
    /// </summary>
    public static CtxReadDelegate<UnityApplicationData> Read = (ctx, reader) =>
    {
      var applicationPath = reader.ReadString();
      var applicationContentsPath = reader.ReadString();
      var applicationVersion = reader.ReadString();
      var editorLogPath = ReadStringNullable(ctx, reader);
      var playerLogPath = ReadStringNullable(ctx, reader);
      var unityProcessId = ReadIntNullable(ctx, reader);
      return new UnityApplicationData(applicationPath, applicationContentsPath, applicationVersion, editorLogPath, playerLogPath, unityProcessId);
    };
    
    /// <summary>
    /// Write counterpart of ReadStringNullable. It accepts null and encodes it so the reader gets
    /// null back.
    /// </summary>
    public static CtxWriteDelegate<string> WriteStringNullable = SerializersEx.NullableClass<string>(Serializers.WriteString);
    
    public static CtxWriteDelegate<int?> WriteIntNullable = SerializersEx.NullableStruct<int>(Serializers.WriteInt);
    
    /// <summary>
    /// Field order must stay identical to Read: three required strings, two optional strings, then
    /// the optional int.
    /// </summary>
    public static CtxWriteDelegate<UnityApplicationData> Write = (ctx, writer, value) =>
    {
      writer.Write(value.ApplicationPath);
      writer.Write(value.ApplicationContentsPath);
      writer.Write(value.ApplicationVersion);
      WriteStringNullable(ctx, writer, value.EditorLogPath);
      WriteStringNullable(ctx, writer, value.PlayerLogPath);
      WriteIntNullable(ctx, writer, value.UnityProcessId);
    };
    
    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != this.GetType()) return false;
      return Equals((UnityApplicationData) obj);
    }
    public bool Equals(UnityApplicationData other)
    {
      if (ReferenceEquals(null, other)) return false;
      if (ReferenceEquals(this, other)) return true;
      // The optional fields use static object.Equals, which treats two nulls as equal and never
      // calls a method on null. For the int? id, two absent values compare equal and two present
      // ids compare by value.
      return ApplicationPath == other.ApplicationPath && ApplicationContentsPath == other.ApplicationContentsPath && ApplicationVersion == other.ApplicationVersion && Equals(EditorLogPath, other.EditorLogPath) && Equals(PlayerLogPath, other.PlayerLogPath) && Equals(UnityProcessId, other.UnityProcessId);
    }
    public override int GetHashCode()
    {
      unchecked
      {
        var hash = 0;
        hash = hash * 31 + ApplicationPath.GetHashCode();
        hash = hash * 31 + ApplicationContentsPath.GetHashCode();
        hash = hash * 31 + ApplicationVersion.GetHashCode();
        // A null optional field adds 0, so absent logs still produce a stable hash. For example,
        // with both log paths null, those two steps just multiply the running hash by 31 twice.
        hash = hash * 31 + (EditorLogPath != null ? EditorLogPath.GetHashCode() : 0);
        hash = hash * 31 + (PlayerLogPath != null ? PlayerLogPath.GetHashCode() : 0);
        // For a present process id, the hash of int? is the int's own hash, which is the number
        // itself, so an id of 1234 adds 1234.
        hash = hash * 31 + (UnityProcessId != null ? UnityProcessId.GetHashCode() : 0);
        return hash;
      }
    }
    public void Print(PrettyPrinter printer)
    {
      printer.Println("UnityApplicationData (");
      using (printer.IndentCookie())
      {
        printer.Print("applicationPath = "); ApplicationPath.PrintEx(printer); printer.Println();
        printer.Print("applicationContentsPath = "); ApplicationContentsPath.PrintEx(printer); printer.Println();
        printer.Print("applicationVersion = "); ApplicationVersion.PrintEx(printer); printer.Println();
        printer.Print("editorLogPath = "); EditorLogPath.PrintEx(printer); printer.Println();
        printer.Print("playerLogPath = "); PlayerLogPath.PrintEx(printer); printer.Println();
        printer.Print("unityProcessId = "); UnityProcessId.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    public override string ToString()
    {
      var printer = new SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }
  }
  /// <summary>
  /// Bindable settings container, unlike the plain records. Its scriptCompilationDuringPlay
  /// property and its profilerSnapshotFetchingSettings integer signal become live once the object
  /// is bound into a protocol.
  /// </summary>
  public sealed class UnityApplicationSettings : RdBindableBase
  {
    
    [NotNull] readonly RdProperty<ScriptCompilationDuringPlay> _ScriptCompilationDuringPlay;
    [NotNull] readonly RdSignal<int> _ProfilerSnapshotFetchingSettings;
    
    /// <summary>
    /// Shared by the public constructor, which passes fresh children, and by Read, which passes
    /// children decoded from the wire.
    /// </summary>
    private UnityApplicationSettings([NotNull] RdProperty<ScriptCompilationDuringPlay> scriptCompilationDuringPlay, [NotNull] RdSignal<int> profilerSnapshotFetchingSettings)
    {
      if (scriptCompilationDuringPlay == null) throw new ArgumentNullException("scriptCompilationDuringPlay");
      if (profilerSnapshotFetchingSettings == null) throw new ArgumentNullException("profilerSnapshotFetchingSettings");
      
      _ScriptCompilationDuringPlay = scriptCompilationDuringPlay;
      _ProfilerSnapshotFetchingSettings = profilerSnapshotFetchingSettings;
      
      // Both flags are set in the constructor, before the object can be bound, so they are in
      // place from the first binding.
      _ScriptCompilationDuringPlay.OptimizeNested = true;
      _ProfilerSnapshotFetchingSettings.Async = true;
      // Registers the children under fixed names. Binding uses these names, so they have to be the
      // same on both peers.
      BindableChildren.Add(new KeyValuePair<string, object>("scriptCompilationDuringPlay", _ScriptCompilationDuringPlay));
      BindableChildren.Add(new KeyValuePair<string, object>("profilerSnapshotFetchingSettings", _ProfilerSnapshotFetchingSettings));
    }
    /// <summary>
    /// Builds new, unbound children with serializers for their payloads: the enum serializers for
    /// the property and the plain int serializers for the signal.
    /// </summary>
    public UnityApplicationSettings() : this(
      new RdProperty<ScriptCompilationDuringPlay>(ReadScriptCompilationDuringPlay, WriteScriptCompilationDuringPlay),
      new RdSignal<int>(Serializers.ReadInt, Serializers.WriteInt)
    )
    {}
    
    
    /// <summary>
    /// The enum travels through the library's enum serializer; WriteScriptCompilationDuringPlay is
    /// its write-side partner.
    /// </summary>
    public static CtxReadDelegate<ScriptCompilationDuringPlay> ReadScriptCompilationDuringPlay = Serializers.ReadEnum<ScriptCompilationDuringPlay>;
    
    public static CtxReadDelegate<UnityApplicationSettings> Read = (ctx, reader) =>
    {
      // The object's identity is read before its children and reapplied with WithId, so the
      // rebuilt object keeps the id the sender assigned.
      var id = RdId.Read(reader);
      // Children are decoded in the same order Write emits them: the property first, then the
      // signal.
      var scriptCompilationDuringPlay = RdProperty<ScriptCompilationDuringPlay>.Read(ctx, reader, ReadScriptCompilationDuringPlay, WriteScriptCompilationDuringPlay);
      var profilerSnapshotFetchingSettings = RdSignal<int>.Read(ctx, reader, Serializers.ReadInt, Serializers.WriteInt);
      return new UnityApplicationSettings(scriptCompilationDuringPlay, profilerSnapshotFetchingSettings).WithId(id);
    };
    
    public static CtxWriteDelegate<ScriptCompilationDuringPlay> WriteScriptCompilationDuringPlay = Serializers.WriteEnum<ScriptCompilationDuringPlay>;
    
    public static CtxWriteDelegate<UnityApplicationSettings> Write = (ctx, writer, value) =>
    {
      // Writes the id first so Read can restore it before decoding the children.
      value.RdId.Write(writer);
      RdProperty<ScriptCompilationDuringPlay>.Write(ctx, writer, value._ScriptCompilationDuringPlay);
      RdSignal<int>.Write(ctx, writer, value._ProfilerSnapshotFetchingSettings);
    };
    
    /// <summary>
    /// Exposed through interfaces, so callers can observe and set the property or fire the signal
    /// but cannot swap the underlying instances.
    /// </summary>
    [NotNull] public IViewableProperty<ScriptCompilationDuringPlay> ScriptCompilationDuringPlay => _ScriptCompilationDuringPlay;
    [NotNull] public ISignal<int> ProfilerSnapshotFetchingSettings => _ProfilerSnapshotFetchingSettings;
    
    /// <summary>
    /// Overrides the base Print and prints both children by name, in the same indented layout as
    /// the records.
    /// </summary>
    public override void Print(PrettyPrinter printer)
    {
      printer.Println("UnityApplicationSettings (");
      using (printer.IndentCookie())
      {
        printer.Print("scriptCompilationDuringPlay = "); _ScriptCompilationDuringPlay.PrintEx(printer); printer.Println();
        printer.Print("profilerSnapshotFetchingSettings = "); _ProfilerSnapshotFetchingSettings.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    public override string ToString()
    {
      var printer = new SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }
  }
  /// <summary>
  /// Progress report for fetching one profiler thread's samples for one frame, including a status
  /// enum and a float fetching progress. Only the thread name is checked for null.
  /// </summary>
  public sealed class UnityProfilerSnapshotStatus : IPrintable, IEquatable<UnityProfilerSnapshotStatus>
  {
    
    public UnityProfilerSnapshotStatus(int frameIndex, int threadIndex, [NotNull] string threadName, int samplesCount, SnapshotStatus status, float fetchingProgress)
    {
      if (threadName == null) throw new ArgumentNullException("threadName");
      
      FrameIndex = frameIndex;
      ThreadIndex = threadIndex;
      ThreadName = threadName;
      SamplesCount = samplesCount;
      Status = status;
      FetchingProgress = fetchingProgress;
    }
    public void Deconstruct(out int frameIndex, out int threadIndex, [NotNull] out string threadName, out int samplesCount, out SnapshotStatus status, out float fetchingProgress)
    {
      frameIndex = FrameIndex;
      threadIndex = ThreadIndex;
      threadName = ThreadName;
      samplesCount = SamplesCount;
      status = Status;
      fetchingProgress = FetchingProgress;
    }
    
    
    public static CtxReadDelegate<UnityProfilerSnapshotStatus> Read = (ctx, reader) =>
    {
      var frameIndex = reader.ReadInt();
      var threadIndex = reader.ReadInt();
      var threadName = reader.ReadString();
      var samplesCount = reader.ReadInt();
      // The enum is carried as a plain int and cast back with no range check, so an unknown number
      // becomes an undeclared SnapshotStatus value instead of failing.
      var status = (SnapshotStatus)reader.ReadInt();
      var fetchingProgress = reader.ReadFloat();
      return new UnityProfilerSnapshotStatus(frameIndex, threadIndex, threadName, samplesCount, status, fetchingProgress);
    };
    
    public static CtxWriteDelegate<UnityProfilerSnapshotStatus> Write = (ctx, writer, value) =>
    {
      writer.Write(value.FrameIndex);
      writer.Write(value.ThreadIndex);
      writer.Write(value.ThreadName);
      writer.Write(value.SamplesCount);
      // Casts the enum to int to match how Read decodes it; changing the underlying values changes
      // what the peer receives.
      writer.Write((int)value.Status);
      writer.Write(value.FetchingProgress);
    };
    
    public int FrameIndex { get; private set; }
    public int ThreadIndex { get; private set; }
    [NotNull] public string ThreadName { get; private set; }
    public int SamplesCount { get; private set; }
    public SnapshotStatus Status { get; private set; }
    public float FetchingProgress { get; private set; }
    
    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != this.GetType()) return false;
      return Equals((UnityProfilerSnapshotStatus) obj);
    }
    public bool Equals(UnityProfilerSnapshotStatus other)
    {
      if (ReferenceEquals(null, other)) return false;
      if (ReferenceEquals(this, other)) return true;
      // FetchingProgress is compared with float ==. Two distinct instances that both hold NaN
      // therefore compare unequal, although an instance still equals itself through the reference
      // check.
      return FrameIndex == other.FrameIndex && ThreadIndex == other.ThreadIndex && ThreadName == other.ThreadName && SamplesCount == other.SamplesCount && Equals(Status, other.Status) && FetchingProgress == other.FetchingProgress;
    }
    public override int GetHashCode()
    {
      unchecked
      {
        var hash = 0;
        hash = hash * 31 + FrameIndex.GetHashCode();
        hash = hash * 31 + ThreadIndex.GetHashCode();
        hash = hash * 31 + ThreadName.GetHashCode();
        hash = hash * 31 + SamplesCount.GetHashCode();
        // The enum's integer value is added directly as its hash part, so a status stored as 2
        // adds 2 after the running hash is multiplied by 31.
        hash = hash * 31 + (int) Status;
        // float.GetHashCode is derived from the bit pattern, so 0.0 and -0.0 can hash differently
        // even though == treats them as equal.
        hash = hash * 31 + FetchingProgress.GetHashCode();
        return hash;
      }
    }
    public void Print(PrettyPrinter printer)
    {
      printer.Println("UnityProfilerSnapshotStatus (");
      using (printer.IndentCookie())
      {
        printer.Print("frameIndex = "); FrameIndex.PrintEx(printer); printer.Println();
        printer.Print("threadIndex = "); ThreadIndex.PrintEx(printer); printer.Println();
        printer.Print("threadName = "); ThreadName.PrintEx(printer); printer.Println();
        printer.Print("samplesCount = "); SamplesCount.PrintEx(printer); printer.Println();
        printer.Print("status = "); Status.PrintEx(printer); printer.Println();
        printer.Print("fetchingProgress = "); FetchingProgress.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    public override string ToString()
    {
      var printer = new SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }
  }
}
#endregion
