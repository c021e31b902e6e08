namespace JetBrains.Rider.Model
{
  /// <summary>
  /// Protocol data: the declaration holding the stopped statement. Exec and scope lines are relative to Text
  /// (0-based); StartAnalysisInInitialScopeLine is the file line Text starts at.
  /// </summary>
  public class DfaCurrentClassDeclarationInfoDto : DfaClassDeclarationInfoDto
  {
    public DfaCurrentClassDeclarationInfoDto(string text, int execLine, int execColumn, int startAnalysisInScopeLine,
      int endAnalysisInScopeLine, int startAnalysisInInitialScopeLine) : base(text)
    {
      ExecLine = execLine;
      ExecColumn = execColumn;
      StartAnalysisInScopeLine = startAnalysisInScopeLine;
      EndAnalysisInScopeLine = endAnalysisInScopeLine;
      StartAnalysisInInitialScopeLine = startAnalysisInInitialScopeLine;
    }

    public int ExecLine { get; }
    public int ExecColumn { get; }
    public int StartAnalysisInScopeLine { get; }
    public int EndAnalysisInScopeLine { get; }
    public int StartAnalysisInInitialScopeLine { get; }
  }
}
