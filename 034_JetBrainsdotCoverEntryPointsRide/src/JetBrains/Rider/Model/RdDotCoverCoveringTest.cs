// A covering test in a popup: its name and its last result.
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model
{
  /// <summary>
  /// A covering test entry whose values are all reactive properties.
  /// </summary>
  [RdModel]
  public class RdDotCoverCoveringTest : RdReflectionBindableBase
  {
    /// <summary>
    /// Runs DotCoverModels.Init, which creates the reactive properties. The public constructor
    /// chains here with this(), so IdValue and PresentationValue exist before their values are set.
    /// </summary>
    private RdDotCoverCoveringTest() => DotCoverModels.Init(this);

    public RdDotCoverCoveringTest(RdDotCoverCoveringTestId id, RichTextModel presentation) : this()
    {
      IdValue.Value = id;
      PresentationValue.Value = presentation;
    }

    /// <summary>
    /// Reads the current value of IdValue.
    /// </summary>
    public RdDotCoverCoveringTestId Id => IdValue.Value;

    public RichTextModel Presentation => PresentationValue.Value;

    public RdProperty<RdDotCoverCoveringTestId> IdValue { get; }

    public RdProperty<RichTextModel> PresentationValue { get; }

    /// <summary>
    /// The status, message, icon and outdated flag are not set by the constructor.
    /// </summary>
    public RdProperty<RdUnitTestStatus> Status { get; }

    public RdProperty<string> StatusMessage { get; }

    public RdProperty<IconModel> Icon { get; }

    public RdProperty<bool> Outdated { get; }

    public RdProperty<string> ShortMessage { get; }
  }
}
