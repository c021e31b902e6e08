/*
 * Builds the dependency scope for one streaming session and exposes Build<T> to resolve from it.
 * The constructor first registers the given IClrEvents instance, then has IStreamingSections load
 * every memory-mapped section and registers each one keyed by its timeline section type. It then
 * registers the eight processor types and the Processors record as singletons. Sections must be
 * registered before any processor is built, because each processor asks for its section through an
 * Inject key.
 */
using BeatyBit.Armature;
using BeatyBit.Armature.Core;
using DPA.Core.Assembler;
using DPA.Core.Session;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.DataSessionScope;

public class StreamingProcessingScope : StandardScope
{
    static readonly ILogger ourLogger = Logger.GetLogger<StreamingProcessingScope>();

    public StreamingProcessingScope(Lifetime lifetime, IClrEvents clrEvents, params Builder[] parentBuilders) : base(lifetime, parentBuilders)
    {
        Builder.Treat<IClrEvents>().AsInstance(clrEvents);

        var streamingSections = Builder.Build<IStreamingSections>();
        DiscoverSections(streamingSections, lifetime);

        // Processors
        Builder.Treat<DotNetRundownProcessor>().AsIs().AsSingleton(lifetime);
        Builder.Treat<DotNetRuntimeProcessor>().AsIs().AsSingleton(lifetime);
        Builder.Treat<DiagnosticSourceParsedProcessor>().AsIs().AsSingleton(lifetime);
        Builder.Treat<CountersEventsProcessor>().AsIs().AsSingleton(lifetime);
        Builder.Treat<SystemDiagnosticsMetricsEventsProcessor>().AsIs().AsSingleton(lifetime);
        Builder.Treat<Win32kEventsProcessor>().AsIs().AsSingleton(lifetime);
        Builder.Treat<DebuggerWorkerEventsProcessor>().AsIs().AsSingleton(lifetime);
        Builder.Treat<KernelEventsProcessor>().AsIs().AsSingleton(lifetime);

        // Processors gets no lifetime argument, unlike the processors above.
        Builder.Treat<Processors>().AsIs().AsSingleton();
    }

    void DiscoverSections(IStreamingSections streamingSections, Lifetime lifetime)
    {
        ourLogger.Trace($"{nameof(DiscoverSections)}");
        streamingSections.LoadSections(RegisterSection);
    }

    public T Build<T>() => Builder.Build<T>();

    void RegisterSection(IMemoryMappedSection section)
    {
        ourLogger.Trace($"{nameof(DiscoverSections)} {section.Type}:{section.Version}");
        // Casting the raw section type to TimelineSectionTypes produces the same key that
        // processors name in their Inject attributes, so each processor receives its own section.
        Builder.Treat<IMemoryMappedSection>((JetBrains.DotTrace.DalInterface.Timeline.TimelineSectionTypes) section.Type).AsInstance(section);
    }
}
