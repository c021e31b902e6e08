/*
 * Adapts Avalonia's clipboard interface to the window management model, so that text copy and
 * paste go through the model's signal and call instead of a local system clipboard. Only plain
 * text is carried; the data-object and format members accept input without effect and report
 * nothing.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Input.Platform;
using JetBrains.Annotations;
using JetBrains.Core;

namespace JetBrains.AvaloniaExternal.Host
{
  public class OffscreenClipboard : IClipboard
  {
    [NotNull]
    private readonly Rider.Model.WindowManagementModel _windowManagementModel;


    public OffscreenClipboard([NotNull] Rider.Model.WindowManagementModel windowManagementModel)
    {
      _windowManagementModel = windowManagementModel ?? throw new ArgumentNullException(nameof(windowManagementModel));
    }

    public Task<string> GetTextAsync()
    {
      // The call is synchronous and blocks until it answers, so it runs on a task-pool task to
      // keep the caller from waiting on it; the second argument is passed as null.
      return Task.Factory.StartNew(() => _windowManagementModel.PasteFromClipboard.Sync(Unit.Instance, null));
    }

    public Task SetTextAsync(string text)
    {
      _windowManagementModel.CopyToClipboard.Fire(text);
      return Task.CompletedTask;
    }

    public Task ClearAsync()
    {
      // Clearing is expressed as copying an empty string, because the model offers no separate
      // clear operation.
      _windowManagementModel.CopyToClipboard.Fire(string.Empty);
      return Task.CompletedTask;
    }

    /// <summary>
    /// Any data object is discarded; nothing reaches the model.
    /// </summary>
    public Task SetDataObjectAsync(Avalonia.Input.IDataObject data)
    {
      return Task.CompletedTask;
    }

    public Task<string[]> GetFormatsAsync()
    {
      // No formats are ever reported, and GetDataAsync below returns null for any format.
      return Task.FromResult(Array.Empty<string>());
    }

    public Task<object> GetDataAsync(string format)
    {
      return Task.FromResult<object>(null);
    }

    // The data transfers of Avalonia 11.3's clipboard are not carried either.
    public Task SetDataAsync(Avalonia.Input.IAsyncDataTransfer data) => Task.CompletedTask;

    public Task FlushAsync() => Task.CompletedTask;

    public Task<Avalonia.Input.IAsyncDataTransfer> TryGetDataAsync() => Task.FromResult<Avalonia.Input.IAsyncDataTransfer>(null);

    public Task<Avalonia.Input.IAsyncDataTransfer> TryGetInProcessDataAsync() => TryGetDataAsync();

    public Task<Avalonia.Input.IDataObject> TryGetInProcessDataObjectAsync() => Task.FromResult<Avalonia.Input.IDataObject>(null);
  }
}
