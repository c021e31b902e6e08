using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.MetadataLite.API
{
  public static class MetadataEntityUtil
  {
    /// <summary>Public members show with the public-members option, all others with the non-public one.</summary>
    public static bool AllowedByVisibility(IMetadataVisibilityFlagsOwner owner, IPresentationOptions options) =>
      owner.IsPublic ? options.PublicMembers : options.NonPublicMembers;
  }
}
