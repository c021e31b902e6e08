using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.MSNT_SystemTrace.V16
{
  /// <summary>
  /// Members are not in numeric order, and the suffix Vn is the payload version. The same operation
  /// gets a new event number for each layout version, so matching must use the number and never the
  /// member's position.
  /// </summary>
  public enum EventId : byte
  {
    StackWalk = 0,
    /// <summary>
    /// 48 and 49 are sample events whose payload has no record in this file.
    /// </summary>
    PerfInfoSampleProfId48V1 = 48,
    PerfInfoSampleProfId49V2 = 49,
    /// <summary>
    /// Disk I/O init events (9 to 14) carry only the IRP, and from V3 on also the issuing thread.
    /// The IRP is what links an init to its completion.
    /// </summary>
    DiskIoFlushInitId9V2 = 9,
    DiskIoFlushInitId10V3 = 10,
    DiskIoReadInitId11V2 = 11,
    DiskIoReadInitId12V3 = 12,
    DiskIoWriteInitId13V2 = 13,
    DiskIoWriteInitId14V3 = 14,
    /// <summary>
    /// DC start events describe processes already running when the trace began, using the same
    /// layout as the start event of the same version.
    /// </summary>
    ProcessDCStartId50 = 50,
    ProcessDCStartId51V1 = 51,
    ProcessDCStartId52V2 = 52,
    ProcessDCStartId53V3 = 53,
    ProcessDCStartId54V4 = 54,
    ProcessEndId55 = 55,
    ProcessEndId56V1 = 56,
    ProcessEndId57V2 = 57,
    ProcessEndId58V3 = 58,
    ProcessEndId59V4 = 59,
    ProcessStartId60 = 60,
    ProcessStartId61V1 = 61,
    ProcessStartId62V2 = 62,
    ProcessStartId63V3 = 63,
    ProcessStartId64V4 = 64,
    ThreadDCStartId65 = 65,
    ThreadDCStartId66V1 = 66,
    ThreadDCStartId67V2 = 67,
    ThreadDCStartId68V3 = 68,
    ThreadDCStartId69V4 = 69,
    ThreadEndId70 = 70,
    ThreadEndId71V1 = 71,
    ThreadEndId72V2 = 72,
    ThreadEndId73V3 = 73,
    ThreadEndId74V4 = 74,
    ThreadStartId75 = 75,
    ThreadStartId76V1 = 76,
    ThreadStartId77V2 = 77,
    ThreadStartId78V3 = 78,
    ThreadStartId79V4 = 79,
    ThreadCSwitchId80V1 = 80,
    ThreadCSwitchId81V2 = 81,
    ThreadCSwitchId82V3 = 82,
    ThreadCSwitchId83V4 = 83,
    ThreadReadyThreadId84V2 = 84,
    FileIoNameId15 = 15,
    FileIoNameId16V1 = 16,
    FileIoNameId17V2 = 17,
    FileIoNameId18V3 = 18,
    FileIoFileCreateId19V1 = 19,
    FileIoFileCreateId20V2 = 20,
    FileIoFileCreateId21V3 = 21,
    FileIoCleanupId22V2 = 22,
    FileIoCleanupId23V3 = 23,
    FileIoCloseId24V2 = 24,
    FileIoCloseId25V3 = 25,
    FileIoCreateId26V2 = 26,
    FileIoCreateId27V3 = 27,
    FileIoFileDeleteId28V2 = 28,
    FileIoFileDeleteId29V3 = 29,
    FileIoFileRundownId30V2 = 30,
    FileIoFileRundownId31V3 = 31,
    FileIoFlushId32V2 = 32,
    FileIoFlushId33V3 = 33,
    FileIoOperationEndId34V2 = 34,
    FileIoOperationEndId35V3 = 35,
    FileIoReadId36V2 = 36,
    FileIoReadId37V3 = 37,
    FileIoWriteId38V2 = 38,
    FileIoWriteId39V3 = 39,
    /// <summary>
    /// Disk completion events use numbers 1 to 8, below the init events 9 to 14.
    /// </summary>
    DiskIoReadId1 = 1,
    DiskIoReadId2V1 = 2,
    DiskIoReadId3V2 = 3,
    DiskIoReadId4V3 = 4,
    DiskIoWriteId5 = 5,
    DiskIoWriteId6V1 = 6,
    DiskIoWriteId7V2 = 7,
    DiskIoWriteId8V3 = 8,
  }

  /// <summary>
  /// The three 8-byte fields give a fixed 24-byte record, the same layout as the close and flush
  /// records.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct FileIoCleanupId22V2 {
    public ulong IrpPtr;

    public ulong FileObject;

    public ulong FileKey;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct FileIoCleanupId23V3 {
    /// <summary>
    /// This is the I/O Request Packet
    /// </summary>
    public ulong IrpPtr;

    public ulong FileObject;

    public ulong FileKey;
  }

  /// <summary>
  /// An IrpPtr of zero means there is no IRP and must not be matched. A non-zero value pairs the
  /// close with its create.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct FileIoCloseId24V2 {
    /// <summary>
    /// If the close doesn't have an IRP, this is 0.
    /// If the close comes from the IRP_MN_CLOSE, then the value will match the
    /// IRP in the create
    /// </summary>
    public ulong IrpPtr;

    public ulong FileObject;

    public ulong FileKey;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct FileIoCloseId25V3 {
    /// <summary>
    /// This is the I/O Request Packet
    /// NOTE: If non-zero, then the value will match the IRP in the open/create event
    /// </summary>
    public ulong IrpPtr;

    public ulong FileObject;

    public ulong FileKey;
  }

  /// <summary>
  /// The two fixed fields come before the variable-length path, so the path always starts at offset
  /// 16.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct FileIoCreateId26V2 {
    public ulong IrpPtr;

    public ulong FileObject;

    public string OpenPath;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct FileIoCreateId27V3 {
    public ulong IrpPtr;

    public ulong FileObject;

    public string OpenPath;
  }

  /// <summary>
  /// FileObject is the key used to give a name to later I/O on the same file object.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct FileIoFileCreateId19V1 {
    public ulong FileObject;

    public string FileName;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct FileIoFileCreateId20V2 {
    public ulong FileObject;

    public string FileName;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct FileIoFileCreateId21V3 {
    public ulong FileObject;

    public string FileName;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct FileIoFileDeleteId28V2 {
    public ulong FileObject;

    public string FileName;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct FileIoFileDeleteId29V3 {
    public ulong FileObject;

    public string FileName;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct FileIoFileRundownId30V2 {
    public ulong FileObject;

    public string FileName;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct FileIoFileRundownId31V3 {
    public ulong FileObject;

    public string FileName;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct FileIoFlushId32V2 {
    public ulong IrpPtr;

    public ulong FileObject;

    public ulong FileKey;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct FileIoFlushId33V3 {
    public ulong IrpPtr;

    public ulong FileObject;

    public ulong FileKey;
  }

  /// <summary>
  /// Name, file-create, delete and rundown events all share one layout, FileObject followed by
  /// FileName, across every version.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct FileIoNameId15 {
    public ulong FileObject;

    public string FileName;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct FileIoNameId16V1 {
    public ulong FileObject;

    public string FileName;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct FileIoNameId17V2 {
    public ulong FileObject;

    public string FileName;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct FileIoNameId18V3 {
    public ulong FileObject;

    public string FileName;
  }

  /// <summary>
  /// This record holds only IrpPtr. It closes the file operation whose IRP matches.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct FileIoOperationEndId34V2 {
    public ulong IrpPtr;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct FileIoOperationEndId35V3 {
    public ulong IrpPtr;
  }

  /// <summary>
  /// Offset comes first, then three 8-byte fields, and the 4-byte size last. With Pack=1 that is 36
  /// bytes, with no padding at the end.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct FileIoReadId36V2 {
    /// <summary>
    /// the Target Offset
    /// </summary>
    public ulong Offset;

    public ulong IrpPtr;

    public ulong FileObject;

    public ulong FileKey;

    /// <summary>
    /// the Io Size
    /// </summary>
    public uint IoSize;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct FileIoReadId37V3 {
    /// <summary>
    /// the Target Offset
    /// </summary>
    public ulong Offset;

    /// <summary>
    /// This is the I/O Request Packet
    /// </summary>
    public ulong IrpPtr;

    public ulong FileObject;

    public ulong FileKey;

    /// <summary>
    /// the Io Size
    /// </summary>
    public uint IoSize;
  }

  /// <summary>
  /// Same 36-byte layout as the read records, so reads and writes are decoded the same way.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct FileIoWriteId38V2 {
    public ulong Offset;

    public ulong IrpPtr;

    public ulong FileObject;

    public ulong FileKey;

    public uint IoSize;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct FileIoWriteId39V3 {
    /// <summary>
    /// the Target Offset
    /// </summary>
    public ulong Offset;

    public ulong IrpPtr;

    public ulong FileObject;

    public ulong FileKey;

    /// <summary>
    /// the Io Btye Count
    /// </summary>
    public uint IoSize;
  }

  /// <summary>
  /// In the first version both IDs are 8 bytes wide. From V1 on they are 4 bytes, so the fields
  /// after them sit at different offsets and the versions cannot share a reader.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ProcessDCStartId50 {
    /// <summary>
    /// The process ID of the process being started.
    /// </summary>
    public ulong ProcessId;

    /// <summary>
    /// The process ID of the parent of the process being started.
    /// </summary>
    public ulong ParentId;

    /// <summary>
    /// The file name (without path) of the process being started
    /// </summary>
    public string ImageFileName;
  }

  /// <summary>
  /// Under Pack=1, ImageFileName follows three 4-byte fields and starts at offset 12.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ProcessDCStartId51V1 {
    /// <summary>
    /// The process ID of the process being started.
    /// </summary>
    public uint ProcessId;

    /// <summary>
    /// The process ID of the parent of the process being started.
    /// </summary>
    public uint ParentId;

    /// <summary>
    /// Currently zero. Reserved for future use
    /// </summary>
    public int ExitStatus;

    /// <summary>
    /// The file name (without path) of the process being started
    /// </summary>
    public string ImageFileName;
  }

  /// <summary>
  /// From V2 on, CommandLine comes after ImageFileName, so an older payload simply ends before it.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ProcessDCStartId52V2 {
    /// <summary>
    /// The process ID of the process being started.
    /// </summary>
    public uint ProcessId;

    /// <summary>
    /// The process ID of the parent of the process being started.
    /// </summary>
    public uint ParentId;

    /// <summary>
    /// Currently zero. Reserved for future use
    /// </summary>
    public int ExitStatus;

    /// <summary>
    /// The file name (without path) of the process being started
    /// </summary>
    public string ImageFileName;

    /// <summary>
    /// not used
    /// </summary>
    public string CommandLine;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ProcessDCStartId53V3 {
    /// <summary>
    /// The process ID of the process being started.
    /// </summary>
    public uint ProcessId;

    /// <summary>
    /// The process ID of the parent of the process being started.
    /// </summary>
    public uint ParentId;

    /// <summary>
    /// Currently zero. Reserved for future use
    /// </summary>
    public int ExitStatus;

    /// <summary>
    /// The file name (without path) of the process being started
    /// </summary>
    public string ImageFileName;

    /// <summary>
    /// The full command line of the process being started
    /// </summary>
    public string CommandLine;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ProcessDCStartId54V4 {
    /// <summary>
    /// The process ID of the process being started.
    /// </summary>
    public uint ProcessId;

    /// <summary>
    /// The process ID of the parent of the process being started.
    /// </summary>
    public uint ParentId;

    /// <summary>
    /// Currently zero. Reserved for future use
    /// </summary>
    public int ExitStatus;

    /// <summary>
    /// The file name (without path) of the process being started
    /// </summary>
    public string ImageFileName;

    /// <summary>
    /// The full command line of the process being started
    /// </summary>
    public string CommandLine;
  }

  /// <summary>
  /// The unversioned end event has an 8-byte ID. Every later version uses 4 bytes plus ExitStatus.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ProcessEndId55 {
    /// <summary>
    /// The is the process ID of the process being stoped.  Note that unlike manifest-based events, 
    /// kernal events do not include level of indirection.  You get the OS process ID directly.  
    /// This differs from the normal ETW semenatics of adding an extra indection on the thread ID/Process ID.
    /// </summary>
    public ulong ProcessId;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ProcessEndId56V1 {
    public uint ProcessId;

    /// <summary>
    /// Currently zero. Reserved for future use
    /// </summary>
    public int ExitStatus;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ProcessEndId57V2 {
    public uint ProcessId;

    /// <summary>
    /// Currently zero. Reserved for future use
    /// </summary>
    public int ExitStatus;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ProcessEndId58V3 {
    public uint ProcessId;

    /// <summary>
    /// Currently zero. Reserved for future use
    /// </summary>
    public int ExitStatus;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ProcessEndId59V4 {
    public uint ProcessId;

    /// <summary>
    /// Currently zero. Reserved for future use
    /// </summary>
    public int ExitStatus;
  }

  /// <summary>
  /// Same layout as ProcessDCStartId50. Starts recorded during the trace and processes already
  /// running share their field rules.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ProcessStartId60 {
    /// <summary>
    /// The process ID of the process being started.
    /// </summary>
    public ulong ProcessId;

    /// <summary>
    /// The process ID of the parent of the process being started.
    /// </summary>
    public ulong ParentId;

    /// <summary>
    /// The file name (without path) of the process being started
    /// </summary>
    public string ImageFileName;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ProcessStartId61V1 {
    /// <summary>
    /// The process ID of the process being started.
    /// </summary>
    public uint ProcessId;

    /// <summary>
    /// The process ID of the parent of the process being started.
    /// </summary>
    public uint ParentId;

    /// <summary>
    /// Currently zero. Reserved for future use
    /// </summary>
    public int ExitStatus;

    /// <summary>
    /// The file name (without path) of the process being started
    /// </summary>
    public string ImageFileName;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ProcessStartId62V2 {
    /// <summary>
    /// The process ID of the process being started.
    /// </summary>
    public uint ProcessId;

    /// <summary>
    /// The process ID of the parent of the process being started.
    /// </summary>
    public uint ParentId;

    /// <summary>
    /// Currently zero. Reserved for future use
    /// </summary>
    public int ExitStatus;

    /// <summary>
    /// The file name (without path) of the process being started
    /// </summary>
    public string ImageFileName;

    /// <summary>
    /// not used
    /// </summary>
    public string CommandLine;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ProcessStartId63V3 {
    /// <summary>
    /// The process ID of the process being started.
    /// </summary>
    public uint ProcessId;

    /// <summary>
    /// The process ID of the parent of the process being started.
    /// </summary>
    public uint ParentId;

    /// <summary>
    /// Currently zero. Reserved for future use
    /// </summary>
    public int ExitStatus;

    /// <summary>
    /// The file name (without path) of the process being started
    /// </summary>
    public string ImageFileName;

    /// <summary>
    /// The full command line of the process being started
    /// </summary>
    public string CommandLine;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ProcessStartId64V4 {
    /// <summary>
    /// The process ID of the process being started.
    /// </summary>
    public uint ProcessId;

    /// <summary>
    /// The process ID of the parent of the process being started.
    /// </summary>
    public uint ParentId;

    /// <summary>
    /// Currently zero. Reserved for future use
    /// </summary>
    public int ExitStatus;

    /// <summary>
    /// The file name (without path) of the process being started
    /// </summary>
    public string ImageFileName;

    /// <summary>
    /// The full command line of the process being started
    /// </summary>
    public string CommandLine;
  }

  /// <summary>
  /// With Pack=1, CoreId sits alone at offset 0, which puts the thread IDs at offsets 1 and 5 and
  /// makes the whole record 11 bytes. Aligning it would move every field after CoreId.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ThreadCSwitchId80V1 {
    /// <summary>
    /// This is the Core this thread is running
    /// </summary>
    public byte CoreId;

    /// <summary>
    /// This is the ThreadId of the Thread being switched in
    /// </summary>
    public uint NewThreadId;

    /// <summary>
    /// The thread being switched out
    /// </summary>
    public uint OldThreadId;

    /// <summary>
    /// The wait reason of the thread being switched out. You can use KWAIT_REASON enumeration for the possible values.
    /// </summary>
    public sbyte OldThreadWaitReason;

    /// <summary>
    /// The thread state of the thread being switched out 0 Initialized, 1 Ready, 2 Running, 3 Standby, 4 Terminated, 5 Wait, 6 Transition, 7 DeferredReady
    /// </summary>
    public sbyte OldThreadState;
  }

  /// <summary>
  /// Same 11-byte layout as V1.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ThreadCSwitchId81V2 {
    /// <summary>
    /// This is the Core this thread is running
    /// </summary>
    public byte CoreId;

    /// <summary>
    /// This is the ThreadId of the Thread being switched in
    /// </summary>
    public uint NewThreadId;

    /// <summary>
    /// The thread being switched out
    /// </summary>
    public uint OldThreadId;

    /// <summary>
    /// The wait reason of the thread being switched out. You can use KWAIT_REASON enumeration for the possible values.
    /// </summary>
    public sbyte OldThreadWaitReason;

    /// <summary>
    /// The thread state of the thread being switched out 0 Initialized, 1 Ready, 2 Running, 3 Standby, 4 Terminated, 5 Wait, 6 Transition, 7 DeferredReady
    /// </summary>
    public sbyte OldThreadState;
  }

  /// <summary>
  /// Same 11-byte layout. OldThreadWaitReason stays a signed byte.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ThreadCSwitchId82V3 {
    /// <summary>
    /// This is the Core this thread is running
    /// </summary>
    public byte CoreId;

    /// <summary>
    /// This is the ThreadId of the Thread being switched in
    /// </summary>
    public uint NewThreadId;

    /// <summary>
    /// The thread being switched out
    /// </summary>
    public uint OldThreadId;

    /// <summary>
    /// The wait reason of the thread being switched out.
    /// </summary>
    public sbyte OldThreadWaitReason;

    /// <summary>
    /// The thread state of the thread being switched out 0 Initialized, 1 Ready, 2 Running, 3 Standby, 4 Terminated, 5 Wait, 6 Transition, 7 DeferredReady
    /// </summary>
    public sbyte OldThreadState;
  }

  /// <summary>
  /// Same 11-byte layout as the earlier context switch versions, with no field notes of its own.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ThreadCSwitchId83V4 {
    public byte CoreId;

    public uint NewThreadId;

    public uint OldThreadId;

    public sbyte OldThreadWaitReason;

    public sbyte OldThreadState;
  }

  /// <summary>
  /// Thread start, end and DC start records in every version hold only the owning process ID.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ThreadDCStartId65 {
    public uint ProcessId;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ThreadDCStartId66V1 {
    public uint ProcessId;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ThreadDCStartId67V2 {
    public uint ProcessId;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ThreadDCStartId68V3 {
    public uint ProcessId;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ThreadDCStartId69V4 {
    public uint ProcessId;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ThreadEndId70 {
    public uint ProcessId;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ThreadEndId71V1 {
    public uint ProcessId;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ThreadEndId72V2 {
    public uint ProcessId;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ThreadEndId73V3 {
    public uint ProcessId;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ThreadEndId74V4 {
    public uint ProcessId;
  }

  /// <summary>
  /// TThreadId is the thread being readied, which is not necessarily the thread that recorded the
  /// event.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ThreadReadyThreadId84V2 {
    /// <summary>
    /// ReadyThread: Indicates the ID of the thread being readied for execution. (uint in Win2k and XP)
    /// </summary>
    public uint TThreadId;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ThreadStartId75 {
    /// <summary>
    /// The process ID for the New Thread
    /// </summary>
    public uint ProcessId;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ThreadStartId76V1 {
    public uint ProcessId;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ThreadStartId77V2 {
    public uint ProcessId;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ThreadStartId78V3 {
    public uint ProcessId;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ThreadStartId79V4 {
    public uint ProcessId;
  }

  /// <summary>
  /// Declared before V2, but only the event number decides which record is used. V3 adds
  /// IssuingThreadId at offset 8, making 12 bytes.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct DiskIoFlushInitId10V3 {
    /// <summary>
    /// This is the Io Request Packet (Irp)Address
    /// </summary>
    public ulong Irp;

    public uint IssuingThreadId;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct DiskIoFlushInitId9V2 {
    /// <summary>
    /// This is the Io Request Packet (Irp)Address
    /// </summary>
    public ulong Irp;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct DiskIoReadInitId11V2 {
    /// <summary>
    /// This is the Io Request Packet (Irp)Address
    /// </summary>
    public ulong Irp;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct DiskIoReadInitId12V3 {
    /// <summary>
    /// This is the Io Request Packet (Irp)Address
    /// </summary>
    public ulong Irp;

    public uint IssuingThreadId;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct DiskIoWriteInitId13V2 {
    /// <summary>
    /// This is the Io Request Packet (Irp)Address
    /// </summary>
    public ulong Irp;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct DiskIoWriteInitId14V3 {
    /// <summary>
    /// This is the Io Request Packet (Irp)Address
    /// </summary>
    public ulong Irp;

    public uint IssuingThreadId;
  }

  /// <summary>
  /// The two 4-byte fields come before the 8-byte ones, so ByteOffset starts at offset 8.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct DiskIoReadId1 {
    public uint DiskNumber;

    public uint TransferSize;

    public ulong ByteOffset;

    public ulong FileObject;
  }

  /// <summary>
  /// HighResResponseTime comes last, after FileObject.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct DiskIoReadId2V1 {
    public uint DiskNumber;

    public uint TransferSize;

    public ulong ByteOffset;

    public ulong FileObject;

    public ulong HighResResponseTime;
  }

  /// <summary>
  /// From V2 on, Irp comes before HighResResponseTime, which moves that field to offset 32.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct DiskIoReadId3V2 {
    public uint DiskNumber;

    public uint TransferSize;

    public ulong ByteOffset;

    public ulong FileObject;

    /// <summary>
    /// This is the Io Request Packet (Irp) Address
    /// </summary>
    public ulong Irp;

    public ulong HighResResponseTime;
  }

  /// <summary>
  /// In V3 HighResResponseTime is gone and IssuingThreadId takes the last slot, giving 36 bytes.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct DiskIoReadId4V3 {
    public uint DiskNumber;

    public uint TransferSize;

    public ulong ByteOffset;

    public ulong FileObject;

    /// <summary>
    /// This is the Io Request Packet (Irp) Address
    /// </summary>
    public ulong Irp;

    public uint IssuingThreadId;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct DiskIoWriteId5 {
    public uint DiskNumber;

    public uint TransferSize;

    public ulong ByteOffset;

    public ulong FileObject;
  }

  /// <summary>
  /// HighResResponseTime is in 100 ns units. For example, a value of 25000 is 2.5 ms.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct DiskIoWriteId6V1 {
    public uint DiskNumber;

    public uint TransferSize;

    public ulong ByteOffset;

    public ulong FileObject;

    /// <summary>
    /// This is the time in 100ns
    /// </summary>
    public ulong HighResResponseTime;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct DiskIoWriteId7V2 {
    public uint DiskNumber;

    public uint TransferSize;

    public ulong ByteOffset;

    public ulong FileObject;

    /// <summary>
    /// This is the Io Request Packet (Irp) Address
    /// </summary>
    public ulong Irp;

    public ulong HighResResponseTime;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct DiskIoWriteId8V3 {
    public uint DiskNumber;

    public uint TransferSize;

    public ulong ByteOffset;

    public ulong FileObject;

    /// <summary>
    /// the Io Request Packet (Irp) Address
    /// </summary>
    public ulong Irp;

    public uint IssuingThreadId;
  }
}
