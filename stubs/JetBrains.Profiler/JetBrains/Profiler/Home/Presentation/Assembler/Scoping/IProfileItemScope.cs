// Stands in for the profiler home's scope of one profile item.
namespace JetBrains.Profiler.Home.Presentation.Assembler.Scoping
{
  public interface IProfileItemScope
  {
  }
}
