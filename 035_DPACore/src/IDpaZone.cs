namespace DPA.Core
{
  /// <summary>
  /// The zone of the dynamic program analysis: its components live where this zone is active.
  /// </summary>
  public interface IDpaZone
  {
  }
}
