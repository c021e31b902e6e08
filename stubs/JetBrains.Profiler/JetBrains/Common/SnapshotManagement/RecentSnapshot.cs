// Stands in for the profiler libraries' recent snapshot: a snapshot file with its description, read from disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.DataFlow;
using JetBrains.Profiler.Configuration;
using JetBrains.Util;
using Newtonsoft.Json;

namespace JetBrains.Common.SnapshotManagement;

public class RecentSnapshot : ILiveRecentSnapshot
{
  internal static readonly JsonSerializerSettings JsonSettings = new() { TypeNameHandling = TypeNameHandling.Auto };
  private readonly SnapshotInfo myInfo;

  public RecentSnapshot(FileSystemPath snapshotPath, bool isTemporary)
  {
    SnapshotPath = snapshotPath;
    var infoFile = snapshotPath.FullPath + ".json";
    myInfo = File.Exists(infoFile)
      ? JsonConvert.DeserializeObject<SnapshotInfo>(File.ReadAllText(infoFile), JsonSettings)
      : new SnapshotInfo { ProcessName = Path.GetFileNameWithoutExtension(snapshotPath.FullPath) };
    var file = new FileInfo(snapshotPath.FullPath);
    Name.Value = Path.GetFileNameWithoutExtension(snapshotPath.FullPath);
    IndexFilePath.Value = snapshotPath;
    UnpackedIndexFilePath.Value = snapshotPath;
    LastAccessDate.Value = file.Exists ? file.LastWriteTime : DateTime.MinValue;
    Size.Value = file.Exists ? file.Length : 0;
    IsTemporary.Value = isTemporary;
    IsIndexFileExists.Value = file.Exists;
    StartTimeUtc = file.Exists ? file.CreationTimeUtc : DateTime.MinValue;
  }

  public static void Write(FileSystemPath snapshotPath, SnapshotInfo info, byte[] data)
  {
    File.WriteAllBytes(snapshotPath.FullPath, data);
    File.WriteAllText(snapshotPath.FullPath + ".json", JsonConvert.SerializeObject(info, JsonSettings));
  }

  public string Id => SnapshotPath.FullPath;
  public FileSystemPath SnapshotPath { get; }
  public SnapshotInfo Info => myInfo;
  public string ProcessName => myInfo.ProcessName;
  public ProfileConfiguration Configuration => myInfo.Configuration;
  public string ProfilingType => myInfo.ProfilingType;
  public DateTime StartTimeUtc { get; }

  public bool ContainsModuleFrom(IReadOnlySet<string> moduleFileNames) =>
    myInfo.Modules.Any(m => moduleFileNames.Contains(Path.GetFileName(m)));

  public IProperty<string> Name { get; } = new Property<string>();
  public IProperty<FileSystemPath> IndexFilePath { get; } = new Property<FileSystemPath>();
  public IProperty<FileSystemPath> UnpackedIndexFilePath { get; } = new Property<FileSystemPath>();
  public IProperty<long> UnpackedSize { get; } = new Property<long>();
  public IProperty<DateTime> LastAccessDate { get; } = new Property<DateTime>();
  public IProperty<long> Size { get; } = new Property<long>();
  public IProperty<bool> IsTemporary { get; } = new Property<bool>();
  public IProperty<bool> IsIndexFileExists { get; } = new Property<bool>();

  // Removes the snapshot file and its description.
  public void Delete()
  {
    File.Delete(SnapshotPath.FullPath);
    File.Delete(SnapshotPath.FullPath + ".json");
    IsIndexFileExists.Value = false;
  }
}
