/*
 * Declares only a static logger for this type; there are no instance members or behavior.
 */
using JetBrains.Annotations;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.DPA.Ide.Core.DpaSolutionScope.Backend;

[UsedImplicitly]
public class SessionStatisticsStub
{
    private static readonly ILogger ourLogger = Logger.GetLogger<SessionStatisticsStub>();
}
