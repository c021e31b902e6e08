/*
 * States of a snapshot row; new rows start at Pending.
 */
namespace JetBrains.Rider.Model
{
  public enum RdControllerSnapshotStatus
  {
    Pending,
    Receiving,
    Succeeded,
    Dropped
  }
}
