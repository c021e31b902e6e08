/*
 * Declares a boolean attached property named Value that can be set on any Control through the
 * static SetValue and GetValue helpers; unset, it reads false.
 */
using Avalonia;
using Avalonia.Controls;

namespace JetBrains.AvaloniaExternal.Host.AvaloniaExtensions {
    public class IgnoreRiderWindowActivation {
        public static readonly AttachedProperty<bool> ValueProperty =
            AvaloniaProperty.RegisterAttached<Control, bool>("Value", typeof(AvaloniaObject));

        public static void SetValue(Control obj, bool value) {
            obj.SetValue(ValueProperty, value);
        }

        public static bool GetValue(Control obj) {
            return obj.GetValue(ValueProperty);
        }
    }
}
