/*
 * Contract for a control with a unique id and window type that can be closed directly or through
 * CloseRiderRequest.
 */
using Avalonia.Input;
using JetBrains.Annotations;
using JetBrains.Core;
using JetBrains.Rider.Model;

namespace JetBrains.AvaloniaExternal.Host.BaseControls {
    public interface ICloseableControl  {
        System.Guid Id { get; }
        WindowType WindowType { get; }
        void Close();
        void CloseRiderRequest();
    }
}
