// Stands in for the threading library's side of a channel that messages are sent to.
using System.Threading.Tasks;

namespace JetBrains.Threading
{
  public interface ISendChannel<in T>
  {
    Task SendAsync(T message);
  }
}
