// Stands in for the host launcher's entry in a folder's context menu that opens the folder with the product.

namespace JetBrains.Application.BuildScript.Install.Launcher;

public sealed record DirectoryAssociationEntry(string Text, bool OnFolderBackground)
{
  public static DirectoryAssociationEntry FolderContextMenu(string text) => new(text, false);

  public static DirectoryAssociationEntry FolderBackgroundContextMenu(string text) => new(text, true);
}
