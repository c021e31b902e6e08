/*
 * States of the designer's load and edit cycle, reported to the IDE.
 */
namespace JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model
{
  public enum ExternalDesignerState
  {
    IDLE,
    PARSING,
    WaitsForReloadToComplete,
    LoadedSuccessful,
    LoadFailed,
    DesignerEdited,
  }
}
