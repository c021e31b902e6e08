namespace JetBrains.Rider.Model.UIAutomation
{
  /// <summary>
  /// The IDE model of an issue grid with the "explain with AI" button over it.
  /// </summary>
  public class BeGridWithAiButtonWrapper : BeControl
  {
    public BeGridWithAiButtonWrapper(BeControl grid, BeControl aiButton, int topMargin, int bottomMargin)
    {
      Grid = grid;
      AiButton = aiButton;
      TopMargin = topMargin;
      BottomMargin = bottomMargin;
    }

    public BeControl Grid { get; }
    public BeControl AiButton { get; }
    public int TopMargin { get; }
    public int BottomMargin { get; }
  }
}
