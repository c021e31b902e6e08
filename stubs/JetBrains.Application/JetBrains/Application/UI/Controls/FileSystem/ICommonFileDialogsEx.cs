// Stands in for the IDE's file-dialog helpers: an extension filter as a bare extension ("*.dmw" gives "dmw").
namespace JetBrains.Application.UI.Controls.FileSystem;

public static class ICommonFileDialogsEx
{
  public static string GetTrimmedExtension(string extension) => extension.TrimStart('*').TrimStart('.');
}
