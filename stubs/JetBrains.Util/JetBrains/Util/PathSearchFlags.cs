// Stands in for the platform's options of listing a folder's children.
namespace JetBrains.Util;

[System.Flags]
public enum PathSearchFlags
{
  None = 0,
  RecurseIntoSubdirectories = 1,
}
