// Stands in for the platform's XAML value serializer for types written as a string; WPF's serialization is not rebuilt here.

namespace JetBrains.Util.Special;

public class SimpleValueSerializer<T>
{
}
