// Stands in for the profiler libraries' color with its light and dark theme variants.
using System.Drawing;

namespace JetBrains.Common.UI.WPF.Theming;

public readonly record struct DualColor(Color LightColor, Color DarkColor);
