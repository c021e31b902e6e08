// Stands in for the platform's text buffer.

namespace JetBrains.Text;

public interface IBuffer
{
  string GetText();
}
