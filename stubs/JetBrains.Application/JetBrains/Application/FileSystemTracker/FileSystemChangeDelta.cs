// Stands in for the host platform's change to a watched file: its kind, and its path before and after.
using JetBrains.Util;

namespace JetBrains.Application.FileSystemTracker;

public sealed record FileSystemChangeDelta(FileSystemChangeType ChangeType, VirtualFileSystemPath OldPath, VirtualFileSystemPath NewPath);
