namespace JetBrains.Rider.Model
{
  /// <summary>
  /// Protocol data: another partial declaration of the analysed class, compiled only as context.
  /// </summary>
  public class DfaPartialClassDeclarationInfoDto : DfaClassDeclarationInfoDto
  {
    public DfaPartialClassDeclarationInfoDto(string text) : base(text) { }
  }
}
