// Stands in for the profiler libraries' state of a snapshot's processing, as the engine fills it: progress, messages, and
// whether it finished without errors or with warnings; the viewer's request to open the snapshot despite the warnings.
using System.Linq;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.DotTrace.DalInterface.Timeline.Processing;
using JetBrains.Lifetimes;

namespace JetBrains.DotTrace.Features.ConverterComponents.Local;

public class ProcessingPipe
{
  public ProcessingPipe(Lifetime lifetime)
  {
    var messages = Messages.ToDataProvider(lifetime);
    HasWarnings = messages.Transform(list => list.Any(m => m.Type is MessageType.Warning or MessageType.CaughtException));
    FinishedNoErrors = Progress.State.Combine(messages, (state, list) => state == AsyncComputationState.Completed && list.All(m => m.Type != MessageType.Error));
  }

  public AsyncComputationProgress Progress { get; } = new();

  public ListEvents<Message> Messages { get; } = new("ProcessingMessages");

  public IDataProvider<bool> HasWarnings { get; }

  public IDataProvider<bool> FinishedNoErrors { get; }

  public IDataController<bool> ActivateDespiteWarnings { get; } = DataProviders.Create(false);
}
