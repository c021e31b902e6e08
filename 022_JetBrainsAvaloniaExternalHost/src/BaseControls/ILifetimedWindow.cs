/*
 * Contract for a focus scope tied to a window: it exposes the window's lifetime, can be closed, is
 * told when it is shown or hidden, and can ask for focus in the IDE.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Styling;
using JetBrains.AvaloniaExternal.Host.AvaloniaExtensions;
using JetBrains.AvaloniaExternal.Host.Extensions;
using JetBrains.AvaloniaExternal.Host.RemoteSurface;
using JetBrains.Lifetimes;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Rd.Util;
using JetBrains.Rider.Model;
using JetBrains.UI.Avalonia.Utils;

namespace JetBrains.AvaloniaExternal.Host.BaseControls {
    public interface ILifetimedWindow : IFocusScope {
        /// <summary>
        /// Both implementations in this code terminate this lifetime when they close.
        /// </summary>
        Lifetime WindowLifetime { get; }
        void Close();
        void WindowShown();
        void WindowHidden();
        void FocusInIde();
    }
    
}
