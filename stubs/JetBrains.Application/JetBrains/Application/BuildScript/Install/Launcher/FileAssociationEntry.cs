// Stands in for the host launcher's registration of a file extension with the product, its description and icon.
using JetBrains.Util;

namespace JetBrains.Application.BuildScript.Install.Launcher;

public sealed record FileAssociationEntry(string Extension, string? Description, RelativePath? IconFilePath)
{
  public static FileAssociationEntry RegisterAssociation(string extension, string? description = null, RelativePath? iconFilePath = null) =>
    new(extension, description, iconFilePath);
}
