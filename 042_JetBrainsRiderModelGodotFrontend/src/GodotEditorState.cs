namespace JetBrains.Rider.Model.Godot.FrontendBackend
{
  /// <summary>
  /// Whether the Godot editor of the project is connected to the IDE.
  /// </summary>
  public enum GodotEditorState
  {
    Disconnected,
    Connected
  }
}
