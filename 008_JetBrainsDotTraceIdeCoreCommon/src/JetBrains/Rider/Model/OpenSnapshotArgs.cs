namespace JetBrains.Rider.Model
{
  /// <summary>
  /// The frontend's request to open a snapshot file, under a tab name (null: the file's name).
  /// </summary>
  public class OpenSnapshotArgs
  {
    public OpenSnapshotArgs(string path, string name)
    {
      Path = path;
      Name = name;
    }

    public string Path { get; }
    public string Name { get; }
  }
}
