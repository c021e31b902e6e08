namespace JetBrains.Rider.Model
{
  /// <summary>The protocol's progress of an operation, in percent.</summary>
  public class Progress
  {
    public Progress(string operation, int percent)
    {
      Operation = operation;
      Percent = percent;
    }

    public string Operation { get; }

    public int Percent { get; }
  }
}
