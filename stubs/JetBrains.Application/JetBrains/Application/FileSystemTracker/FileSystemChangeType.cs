// Stands in for the host platform's kind of change to a watched file.
namespace JetBrains.Application.FileSystemTracker;

public enum FileSystemChangeType
{
  ADDED,
  DELETED,
  CHANGED,
  RENAMED
}
