namespace JetBrains.Rider.Model.Godot.FrontendBackend
{
  /// <summary>
  /// How the IDE reaches the Godot language server: not at all, through a running editor, or by
  /// starting a headless editor.
  /// </summary>
  public enum LanguageServerConnectionMode
  {
    Never,
    ConnectRunningEditor,
    StartEditorHeadless
  }
}
