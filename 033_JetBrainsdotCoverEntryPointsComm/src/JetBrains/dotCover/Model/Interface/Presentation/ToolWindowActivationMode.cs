// When the coverage results window comes up after a covered run.
namespace JetBrains.dotCover.Model.Interface.Presentation
{
  public enum ToolWindowActivationMode
  {
    Never,
    AfterFirstRun,
    AfterEachRun
  }
}
