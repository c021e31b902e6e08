/*
 * Base controls for windows driven through the protocol. RiderWindowControl holds a window's
 * identity, title, icon and user data, plus a lifetime nested in the process lifetime. It forwards
 * title changes, user data, close and focus requests through the abstract RiderWindowState.
 * RemoteWindowControl supplies that state by registering with WindowToProtocolBinder, either in
 * its constructor or later through BindToProto. The three close paths all clear focus and
 * terminate the lifetime; they differ in whether OnClose runs and whether a Close signal fires.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Notifications;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Styling;
using JetBrains.AvaloniaExternal.Host.AvaloniaExtensions;
using JetBrains.AvaloniaExternal.Host.Extensions;
using JetBrains.AvaloniaExternal.Host.RemoteSurface;
using JetBrains.Lifetimes;
using JetBrains.Core;
using JetBrains.Rd.Base;
using JetBrains.Rd.Util;
using JetBrains.UI.Avalonia.Icons;
using JetBrains.UI.Avalonia.Utils;
using JetBrains.Rider.Model;

namespace JetBrains.AvaloniaExternal.Host.BaseControls {
    public abstract class RemoteWindowControl : RiderWindowControl {
        private readonly bool                  _sendInitialResolution;
        private          RiderWindowState _windowState;
        internal override Rider.Model.RiderWindowState WindowState => _windowState;

        public bool FocusImmediately { get; }

        protected RemoteWindowControl(string windowTitle, string? iconPath, bool closeable, WindowType windowType, bool focusImmediately, Lifetime processLifetime,
                                      bool sendInitialResolution = false,  params NewWindowUserData[] userData) : base(windowType, windowTitle, iconPath, closeable, userData, processLifetime) {
            if (string.IsNullOrWhiteSpace(windowTitle)) {
                throw new ArgumentNullException(nameof(windowTitle));
            }

            _sendInitialResolution = sendInitialResolution;
            FocusImmediately       = focusImmediately;

            // With sendInitialResolution true, the state stays null until a subclass calls
            // BindToProto. ChangeTitle, PutUserData, FocusInIde and the paths that fire Close all
            // read it, so BindToProto must run before them.
            if (!_sendInitialResolution) {
                _windowState = Startup.WindowToProtocolBinder.Instance.CreateNewRemoteWindow(this, _sendInitialResolution);
            }
        }

        /// <summary>
        /// The same flag goes to the binder on both paths, so it receives true whenever the
        /// constructor skipped registration.
        /// </summary>
        protected void BindToProto() {
            _windowState = Startup.WindowToProtocolBinder.Instance.CreateNewRemoteWindow(this, _sendInitialResolution);
        }
    }

    public abstract class RiderWindowControl : UserControl, ICloseableControl, ILifetimedWindow {
        private readonly LifetimeDefinition myWindowLifetimeDef;
        internal abstract RiderWindowState WindowState { get; }

        public Lifetime            WindowLifetime => myWindowLifetimeDef.Lifetime;
        public WindowType          WindowType     { get; }
        public string              WindowTitle    { get; }
        public string?             IconPath       { get; }
        public NewWindowUserData[] UserData       { get; }
        public bool                Closeable      { get; }
        public Guid                Id             { get; } = Guid.NewGuid();

        protected RiderWindowControl(WindowType windowType, string windowTitle, string? iconPath, bool closeable,
                                     NewWindowUserData[] userData, Lifetime processLifetime) {
            WindowTitle            = windowTitle;
            IconPath               = iconPath;
            Closeable              = closeable;
            WindowType             = windowType;
            // A null user data array is replaced by an empty one, so UserData is never null.
            UserData               = userData ?? Array.Empty<NewWindowUserData>();
            // Nested in the process lifetime, so ending that lifetime ends this window too. The id
            // names the concrete type, e.g. MainToolWindowControl.Lifetime.
            myWindowLifetimeDef    = processLifetime.CreateNested();
            myWindowLifetimeDef.Id = GetType().Name + ".Lifetime";
        }

        public void ChangeTitle(string newTitle) {
            WindowState.WindowTitle.Value = newTitle;
        }

        public void PutUserData(string key, string value) {
            WindowState.PutUserData.Fire(new WindowStateUserData(key, value));
        }

        /// <summary>
        /// The IsAlive guard turns repeated closes into no-ops. Focus is cleared and OnClose(false)
        /// runs while the lifetime is still alive, and Close fires only after termination.
        /// </summary>
        public virtual void Close() {
            if (!WindowLifetime.IsAlive) {
                return;
            }

            ClearFocus();
            OnClose(false);
            myWindowLifetimeDef.Terminate();
            WindowState.Close.Fire(Unit.Instance);
        }

        public virtual void WindowShown() { }

        public virtual void WindowHidden() { }

        public void FocusInIde() {
            WindowState.FocusInIde.Fire(Unit.Instance);
        }

        /// <summary>
        /// Same steps as Close, but it passes true to OnClose and fires no Close signal.
        /// </summary>
        public void CloseRiderRequest() {
            if (!WindowLifetime.IsAlive) {
                return;
            }

            ClearFocus();
            OnClose(true);
            myWindowLifetimeDef.Terminate();
        }

        private void ClearFocus() {
            if (!FocusUtils.IsFocusWithin(this)) {
                return;
            }

            FocusUtils.ClearScopeFocus(this);
        }

        protected virtual void OnClose(bool riderRequest) { }

        /// <summary>
        /// Ends the window without calling OnClose, but still fires Close.
        /// </summary>
        protected void CloseRiderWindow() {
            if (!WindowLifetime.IsAlive) {
                return;
            }

            ClearFocus();
            myWindowLifetimeDef.Terminate();
            WindowState.Close.Fire(Unit.Instance);
        }
    }
   
}
