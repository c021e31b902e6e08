namespace JetBrains.Rider.Model
{
  /// <summary>
  /// Protocol data: the text of one declaration of the class that execution prediction analyses.
  /// </summary>
  public abstract class DfaClassDeclarationInfoDto
  {
    protected DfaClassDeclarationInfoDto(string text) => Text = text;

    public string Text { get; }
  }
}
