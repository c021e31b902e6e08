namespace JetBrains.Rider.Model
{
  /// <summary>The protocol's view of the profiling configuration a session was started with.</summary>
  public class ConfigurationView
  {
    public ConfigurationView(string name)
    {
      Name = name;
    }

    public string Name { get; }
  }
}
