// Stands in for the host platform's choice of the thread settings change notices arrive on.
namespace JetBrains.Application.Threading;

public sealed class ApartmentForNotifications
{
  private ApartmentForNotifications(IShellLocks locks) => Locks = locks;

  public IShellLocks Locks { get; }

  public static ApartmentForNotifications Primary(IShellLocks locks) => new(locks);
}
