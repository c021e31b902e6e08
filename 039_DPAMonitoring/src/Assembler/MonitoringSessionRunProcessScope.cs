/*
 * Sets up the process-level monitoring scope, registering CpuAndMemoryEventHandler as a
 * lifetime-bound singleton and building it at once so it exists for the scope's whole lifetime.
 */
using BeatyBit.Armature.Core;
using DPA.Core.Assembler;
using DPA.Monitoring.Services.EventHandlers;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Lifetimes;
using BeatyBit.Armature;

namespace DPA.Monitoring.Assembler;

public class MonitoringSessionRunProcessScope : StandardScope
{
  public MonitoringSessionRunProcessScope(Lifetime lifetime,
    params Builder[] parentBuilders) : base(lifetime, parentBuilders)
  {
    Builder.Treat<CpuAndMemoryEventHandler>().AsIs().AsSingleton(lifetime);
    Builder.Build<CpuAndMemoryEventHandler>();
  }
}
