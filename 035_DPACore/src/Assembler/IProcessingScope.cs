using DPA.Core.ControllerScope;

namespace DPA.Core.Assembler
{
  /// <summary>
  /// A build configuration's processing scope as the solution scope hands it out: it takes the sessions that start
  /// for that configuration.
  /// </summary>
  public interface IProcessingScope : IProcessorFacade
  {
  }
}
