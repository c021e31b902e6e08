// The plug-ins' icons: each nested class names one themed icon by its id.
using JetBrains.UI.Icons;

namespace JetBrains.dotCover.Resources
{
  /// <summary>
  /// Every id string is "DotCover." followed by the nested class's name. Each Id is built once, on
  /// the first use of its nested class.
  /// </summary>
  public static class DotCoverThemedIcons
  {
    /// <summary>
    /// The neutral code insights icon.
    /// </summary>
    public sealed class CodeInsightsNeutral { public static readonly IconId Id = new IconId("DotCover.CodeInsightsNeutral"); }
    /// <summary>
    /// DocumentSummaryFailure, DocumentSummaryNeutral and DocumentSummarySuccess are three variants
    /// for the document summary, and their names match the words failure, neutral and success.
    /// </summary>
    public sealed class DocumentSummaryFailure { public static readonly IconId Id = new IconId("DotCover.DocumentSummaryFailure"); }
    public sealed class DocumentSummaryNeutral { public static readonly IconId Id = new IconId("DotCover.DocumentSummaryNeutral"); }
    public sealed class DocumentSummarySuccess { public static readonly IconId Id = new IconId("DotCover.DocumentSummarySuccess"); }
    /// <summary>
    /// The four Options icons carry the same names as four of the settings key groups:
    /// ContinuousTesting, Editor, Filtering and General.
    /// </summary>
    public sealed class OptionsContinuousTesting { public static readonly IconId Id = new IconId("DotCover.OptionsContinuousTesting"); }
    public sealed class OptionsEditor { public static readonly IconId Id = new IconId("DotCover.OptionsEditor"); }
    public sealed class OptionsFiltering { public static readonly IconId Id = new IconId("DotCover.OptionsFiltering"); }
    public sealed class OptionsGeneral { public static readonly IconId Id = new IconId("DotCover.OptionsGeneral"); }
    /// <summary>
    /// Icons for unit testing actions: appending to the continuous testing session, covering, and
    /// covering all.
    /// </summary>
    public sealed class UnitTestingAppendToContinuousTestingSession { public static readonly IconId Id = new IconId("DotCover.UnitTestingAppendToContinuousTestingSession"); }
    public sealed class UnitTestingCover { public static readonly IconId Id = new IconId("DotCover.UnitTestingCover"); }
    public sealed class UnitTestingCoverAll { public static readonly IconId Id = new IconId("DotCover.UnitTestingCoverAll"); }
    /// <summary>
    /// The fallback icon, named Unknown.
    /// </summary>
    public sealed class Unknown { public static readonly IconId Id = new IconId("DotCover.Unknown"); }
  }
}
