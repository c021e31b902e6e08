// Stands in for the UI host core's root provider: hands in the application models instead of new ones.
namespace JetBrains.AvaloniaExternal.Core.Startup
{
  public interface IRootProvider<out TBackendAppModel, out TRiderAppModel>
  {
    TBackendAppModel CreateBackendModel();

    TRiderAppModel CreateRiderModel();
  }
}
