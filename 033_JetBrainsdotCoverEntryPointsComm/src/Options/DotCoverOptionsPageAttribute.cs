/*
 * Options page attribute for dotCover pages. It always gives the base an empty name string and an
 * icon type, with an optional help keyword.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Application.UI.Options;

namespace JetBrains.dotCover.EntryPoints.Common.Options
{
  public class DotCoverOptionsPageAttribute : OptionsPageAttribute
  {
    /// <summary>
    /// The empty string is passed as the base attribute's second argument. The filtering and
    /// general pages supply their title through NameResourceType and NameResourceName instead.
    /// </summary>
    public DotCoverOptionsPageAttribute([NotNull] string id, Type typeOfIcon)
      : base(id, string.Empty, typeOfIcon)
    {
    }

    /// <summary>
    /// Chains to the two-argument constructor first, then sets HelpKeyword, so the id and icon are
    /// set the same way in both overloads.
    /// </summary>
    public DotCoverOptionsPageAttribute([NotNull] string id, Type typeOfIcon, string helpKeyword)
      : this(id, typeOfIcon)
    {
      HelpKeyword = helpKeyword;
    }
  }
}
