namespace JetBrains.Rider.Model;

/// <summary>State of the frontend's hot reload session as the backend reports it.</summary>
public enum Status
{
  Initialized,
  Error
}
