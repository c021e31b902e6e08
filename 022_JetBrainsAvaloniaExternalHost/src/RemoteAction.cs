/*
 * Holds a process-wide instance that wraps the backend action model. The instance stays
 * unavailable until the assembly calls Initialize.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Rider.Model;

namespace JetBrains.AvaloniaExternal.Host
{
  public sealed class RemoteAction
  {
    private static RemoteAction _instance;

    [NotNull]
    private readonly ExternalActionBackendModel _backendActionModel;

    /// <summary>
    /// Reading this before Initialize throws InvalidOperationException rather than returning null.
    /// </summary>
    public static RemoteAction Instance =>
      _instance ?? throw new InvalidOperationException("Remote action model has not been yet initialized");

    private RemoteAction([NotNull] ExternalActionBackendModel backendActionModel)
    {
      _backendActionModel = backendActionModel ?? throw new ArgumentNullException(nameof(backendActionModel));
    }

    internal static void Initialize([NotNull] ExternalActionBackendModel backendActionModel)
    {
      // A second call replaces the earlier instance.
      _instance = new RemoteAction(backendActionModel);
    }
  }
}
