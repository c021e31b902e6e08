/*
 * Reports whether a compatible elevation host is running by asking ProcessElevatorApi on every
 * read, with the call wrapped in the logger's Catch.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.DataCollector.Etw;

[UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
public class EtwHostStatus : IEtwHostStatus
{
    private static readonly ILogger ourLogger = Logger.GetLogger<EtwHostStatus>();

    public bool EtwHostIsRunning => ourLogger.Catch((Func<bool>)ProcessElevatorApi.IsCompatibleElevationHostRunning);
}
