/*
 * Tracks the component container of the active snapshot through a proxy whose source can be
 * swapped. SetContainer rewires that source. Provider maps each build result to its container.
 * Value reads the latest container through a sink created once in the constructor.
 */
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Application.Parts;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DotTrace.DataStructures.ViewModelSharedInterfaces;
using JetBrains.DotTrace.Features.Remoting.Interfaces;
using JetBrains.Lifetimes;

namespace JetBrains.DotTrace.Ide.Core.Common.ShellComponents
{
  [ShellComponent(Instantiation.ContainerAsyncAnyThreadSafe)]
  public class IdeSnapshotComponentTracker : IActiveSnapshotComponentTracker
  {
    private readonly IDataSink<IComponentContainer> mySink;
    private readonly IDataProxy<ContainerBuildResult> myActiveSnapshotComponentContainer = DataProviders.CreateProxy<ContainerBuildResult>(true);
    public IdeSnapshotComponentTracker(Lifetime lifetime)
    {
      // Gives the proxy a source, a constant build-error result, before the sink subscribes to
      // Provider.
      SetNull();
      mySink = Provider.ToSink(lifetime);
    }

    /// <summary>
    /// Each read of this property builds a new transformed provider over the same proxy;
    /// GetContainerSafe turns a build result into a container.
    /// </summary>
    public IDataProvider<IComponentContainer> Provider => myActiveSnapshotComponentContainer.Transform(t => t.GetContainerSafe());
    public IComponentContainer Value => mySink.Value;

    public void SetContainer(IDataProvider<ContainerBuildResult> source)
    {
      myActiveSnapshotComponentContainer.Source = source;
    }

    public void SetNull()
    {
      // Used by the constructor as the initial state and callable later to drop the active
      // snapshot's container.
      SetContainer(DataProviders.CreateConst<ContainerBuildResult>(ContainerBuildResult.Error(ContainerResult.BuildError)));
    }
  }
}
