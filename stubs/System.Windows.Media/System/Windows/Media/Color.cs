// Stands in for WPF's colour: alpha, red, green and blue.
namespace System.Windows.Media;

public readonly record struct Color(byte A, byte R, byte G, byte B);
