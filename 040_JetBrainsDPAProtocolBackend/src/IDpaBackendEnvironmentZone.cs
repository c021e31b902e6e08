namespace JetBrains.DPA.Protocol.Backend
{
  /// <summary>
  /// The DPA backend process's environment: its components load when the activator turns this zone on.
  /// </summary>
  public interface IDpaBackendEnvironmentZone
  {
  }
}
