// Stands in for the host build engine's task scheduler that build steps yield to before heavy work.
using System.Threading.Tasks;
using JetBrains.Lifetimes;

namespace JetBrains.Build.Running;

public interface IBuildTaskHost
{
  Task Yield(Lifetime lifetime);
}
