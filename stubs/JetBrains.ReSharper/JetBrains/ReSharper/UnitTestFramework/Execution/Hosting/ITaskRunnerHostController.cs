// Stands in for the IDE's controller of a test launch for one run host.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using JetBrains.Application.Components;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.Util;

namespace JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;

public interface ITaskRunnerHostController : IDisposable
{
  string HostId { get; }

  void SupplementContainer(ComponentContainer container);

  IEnumerable<Type> GetSupplementaryContainerAttributeTypes();

  Task AfterLaunchStarted();

  Task BeforeLaunchFinished();

  Task PrepareForRun(IUnitTestRun run);

  Task CleanupAfterRun(IUnitTestRun run);

  Task<IPreparedProcess> StartProcess(ProcessStartInfo startInfo, IUnitTestRun run, ILogger logger);

  Task AttachToProcess(int processId, IUnitTestRun run, ILogger logger);

  ClientControllerInfo GetClientControllerInfo(IUnitTestRun run);

  void Cancel(IUnitTestRun run);

  void Abort(IUnitTestRun run);
}
