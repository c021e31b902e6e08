// The results window activation mode as stored in the settings: the member's name.
namespace JetBrains.dotCover.Model.Interface.Presentation
{
  public static class ToolWindowActivationModeSerializer
  {
    public static string Serialize(ToolWindowActivationMode mode) => mode.ToString();
  }
}
