/*
 * Static icon ids for each state of the DPA round indicator: finished with or without errors, off,
 * ETW host not running, and a six-frame progress animation.
 */
using JetBrains.UI.Icons;
using DPA.Core.resources.DpaCore.ThemedIcons;

namespace JetBrains.DPA.Ide.Core.Presentation
{
  public static class DpaIndicatorRoundImages
  {
    public static readonly IconId[] ourProgressAnimationImages;

    public static readonly IconId ourFinsihedErrorsImage;

    public static readonly IconId ourFinsihedNoErrorsImage;

    public static readonly IconId ourOffImage;

    public static readonly IconId ourEtwHostNotRunningImage;

    /// <summary>
    /// Equals the number of frames in ourProgressAnimationImages, so a phase from 0 to 5 can index
    /// that array.
    /// </summary>
    public const int PHASE_COUNT = 6;

    static DpaIndicatorRoundImages()
    {
      ourFinsihedNoErrorsImage = DpaCoreThemedIcons.DpaSuccess.Id;
      ourFinsihedErrorsImage = DpaCoreThemedIcons.DpaFails.Id;
      ourOffImage = DpaCoreThemedIcons.DpaOff.Id;
      // Frame order follows the icon numbering, one to six.
      ourProgressAnimationImages = new[]
                                     {
                                       DpaCoreThemedIcons.DpaProgress1.Id,
                                       DpaCoreThemedIcons.DpaProgress2.Id,
                                       DpaCoreThemedIcons.DpaProgress3.Id,
                                       DpaCoreThemedIcons.DpaProgress4.Id,
                                       DpaCoreThemedIcons.DpaProgress5.Id,
                                       DpaCoreThemedIcons.DpaProgress6.Id
                                     };
      // The warning icon doubles as the not-running state of the ETW host.
      ourEtwHostNotRunningImage = DpaCoreThemedIcons.DpaWarning.Id;
    }
  }
}
