/*
 * A desktop Avalonia Window that meets ILifetimedWindow by ending its WindowLifetime when the
 * window's Closed event fires.
 */
using Avalonia.Controls;
using JetBrains.Annotations;
using JetBrains.Lifetimes;

namespace JetBrains.AvaloniaExternal.Host.BaseControls {
    public class LifetimedWindow : Window, ILifetimedWindow {
        public Lifetime WindowLifetime { get; }

        public virtual void WindowShown() { }

        public virtual void WindowHidden() { }

        /// <summary>
        /// A no-op here, unlike RiderWindowControl, which fires a FocusInIde signal.
        /// </summary>
        public void FocusInIde() { }

        public LifetimedWindow() {
            var windowLifetimeDef = new LifetimeDefinition();
            WindowLifetime        = windowLifetimeDef.Lifetime;
            UseLayoutRounding     = false;
            // Because termination hangs on Closed, the lifetime runs until the window actually
            // closes, whichever way the close started.
            Closed += (_, _) => { windowLifetimeDef.Terminate(); };
        }

        void ILifetimedWindow.Close() {
            base.Close();
        }
    }
}
