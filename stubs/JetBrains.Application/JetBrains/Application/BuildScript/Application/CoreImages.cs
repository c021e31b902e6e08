// Stands in for the host build script's stock images; an image is known here by its name only.
namespace JetBrains.Application.BuildScript.Application;

public static class CoreImages
{
  public const string GenericProductIcon = nameof(GenericProductIcon);
}
