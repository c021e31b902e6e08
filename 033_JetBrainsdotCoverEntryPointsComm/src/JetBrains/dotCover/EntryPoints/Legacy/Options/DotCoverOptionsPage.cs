// The root of the coverage options pages: the other pages name its id as their parent.
using JetBrains.dotCover.EntryPoints.Common.Options;

namespace JetBrains.dotCover.EntryPoints.Legacy.Options
{
  public static class DotCoverOptionsPage
  {
    public const string PageId = DotCoverAnchorOptionsPage.PageId;
  }
}
