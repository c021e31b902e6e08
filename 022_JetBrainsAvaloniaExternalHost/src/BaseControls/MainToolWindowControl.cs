/*
 * A RiderWindowControl of type MAIN_TOOL_WINDOW that is never closeable and binds itself to the
 * protocol while it is constructed. It keeps the local names of the input and server protocol
 * locations, and the window state that comes from the binder.
 */
using System;
using JetBrains.AvaloniaExternal.Host.Startup;
using JetBrains.Lifetimes;
using JetBrains.Rd.Base;

namespace JetBrains.AvaloniaExternal.Host.BaseControls {

    public class MainToolWindowControl : RiderWindowControl {
        internal string InputProtocolLink     { get; }
        internal string ServerProtocolLink { get; }
        internal override Rider.Model.RiderWindowState WindowState { get; }

        public MainToolWindowControl(string title, string? iconPath, Lifetime processLifetime, params Rider.Model.NewWindowUserData[] userData) :
            base(Rider.Model.WindowType.MAIN_TOOL_WINDOW, title, iconPath, false, userData, processLifetime) {
            // This check runs after the base constructor, so the nested lifetime already exists
            // when an empty or whitespace title throws.
            if (string.IsNullOrWhiteSpace(title)) {
                throw new ArgumentNullException(nameof(title), "Window title should not be empty");
            }

            // The binder returns two links: the input link supplies both its location name and the
            // window state, and the other link supplies only its name.
            var (link, protocolLink) = WindowToProtocolBinder.Instance.BindMainToolWindowViewToRemoteInput(this);
            InputProtocolLink     = link.Location.LocalName;
            ServerProtocolLink  = protocolLink.Location.LocalName;
            WindowState            = link.WindowState.Value; 
        }

    }
}
