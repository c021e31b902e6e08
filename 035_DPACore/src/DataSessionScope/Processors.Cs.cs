/*
 * Groups the event processors a data session can use into one immutable record, where any
 * processor may be null. It is written out by hand with the members C# would generate for a
 * positional record: a copy constructor for `with`, value equality, a hash, printing and
 * deconstruction. All of these cover the same eight processors in one order. RuntimeProcessors
 * derives a filtered array from them and leaves out the rundown and kernel processors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using JetBrains.Annotations;

namespace DPA.Core.DataSessionScope;

/// <summary>
/// UsedImplicitly keeps JetBrains code analysis from flagging the type as unused when nothing
/// references it directly.
/// </summary>
[UsedImplicitly]
public record Processors
{
    /// <summary>
    /// A `with` expression calls this copy constructor, which copies all eight processor
    /// references, so the copy and the original share the same processor instances.
    /// </summary>
    protected Processors(Processors original)
    {
        DotNetRundownProcessor = original.DotNetRundownProcessor;
        DotNetRuntimeProcessor = original.DotNetRuntimeProcessor;
        DiagnosticSourceParsedProcessor = original.DiagnosticSourceParsedProcessor;
        CountersEventsProcessor = original.CountersEventsProcessor;
        SystemDiagnosticsMetricsEventsProcessor = original.SystemDiagnosticsMetricsEventsProcessor;
        DebuggerWorkerEventsProcessor = original.DebuggerWorkerEventsProcessor;
        Win32kEventsProcessor = original.Win32kEventsProcessor;
        KernelEventsProcessor = original.KernelEventsProcessor;
    }

    /// <summary>
    /// Every parameter defaults to null and none is checked, so any subset of processors, including
    /// none, is a valid instance.
    /// </summary>
    public Processors(
        DotNetRundownProcessor DotNetRundownProcessor = null,
        DotNetRuntimeProcessor DotNetRuntimeProcessor = null,
        DiagnosticSourceParsedProcessor DiagnosticSourceParsedProcessor = null,
        CountersEventsProcessor CountersEventsProcessor = null,
        SystemDiagnosticsMetricsEventsProcessor SystemDiagnosticsMetricsEventsProcessor = null,
        DebuggerWorkerEventsProcessor DebuggerWorkerEventsProcessor = null,
        Win32kEventsProcessor Win32kEventsProcessor = null,
        KernelEventsProcessor KernelEventsProcessor = null
    )
    {
        this.DotNetRundownProcessor = DotNetRundownProcessor;
        this.DotNetRuntimeProcessor = DotNetRuntimeProcessor;
        this.DiagnosticSourceParsedProcessor = DiagnosticSourceParsedProcessor;
        this.CountersEventsProcessor = CountersEventsProcessor;
        this.SystemDiagnosticsMetricsEventsProcessor = SystemDiagnosticsMetricsEventsProcessor;
        this.DebuggerWorkerEventsProcessor = DebuggerWorkerEventsProcessor;
        this.Win32kEventsProcessor = Win32kEventsProcessor;
        this.KernelEventsProcessor = KernelEventsProcessor;
    }

    /// <summary>
    /// Derived records override this, so instances of different record types never compare equal
    /// even when all processors match.
    /// </summary>
    protected virtual Type EqualityContract => typeof(Processors);

    public DotNetRundownProcessor DotNetRundownProcessor { get; init; }

    public DotNetRuntimeProcessor DotNetRuntimeProcessor { get; init; }

    public DiagnosticSourceParsedProcessor DiagnosticSourceParsedProcessor { get; init; }

    public CountersEventsProcessor CountersEventsProcessor { get; init; }

    public SystemDiagnosticsMetricsEventsProcessor SystemDiagnosticsMetricsEventsProcessor { get; init; }

    public DebuggerWorkerEventsProcessor DebuggerWorkerEventsProcessor { get; init; }

    public Win32kEventsProcessor Win32kEventsProcessor { get; init; }

    public KernelEventsProcessor KernelEventsProcessor { get; init; }

    /// <summary>
    /// Builds a new array on each access, in the fixed order listed, dropping null entries and
    /// never including the rundown or kernel processor; with only the runtime and Win32k processors
    /// set it yields two items, runtime first.
    /// </summary>
    public IEventsProcessor[] RuntimeProcessors => new IEventsProcessor[]
            {
                DotNetRuntimeProcessor,
                DiagnosticSourceParsedProcessor,
                CountersEventsProcessor,
                SystemDiagnosticsMetricsEventsProcessor,
                DebuggerWorkerEventsProcessor,
                Win32kEventsProcessor
            }
            .Where(processor => processor != null)
            .ToArray();

    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append("Processors");
        builder.Append(" { ");
        // PrintMembers here always returns true, so the output always ends with a space before the
        // brace, for example "Processors { DotNetRundownProcessor = …, RuntimeProcessors = … }".
        if (PrintMembers(builder)) builder.Append(' ');

        builder.Append('}');
        return builder.ToString();
    }

    protected virtual bool PrintMembers(StringBuilder builder)
    {
        // Throws InsufficientExecutionStackException when the stack is nearly exhausted, instead
        // of overflowing if printing recurses through nested records.
        RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append("DotNetRundownProcessor = ");
        // StringBuilder.Append(object) appends nothing for null, so an unset processor prints as
        // an empty value after its "=".
        builder.Append(DotNetRundownProcessor);
        builder.Append(", DotNetRuntimeProcessor = ");
        builder.Append(DotNetRuntimeProcessor);
        builder.Append(", DiagnosticSourceParsedProcessor = ");
        builder.Append(DiagnosticSourceParsedProcessor);
        builder.Append(", CountersEventsProcessor = ");
        builder.Append(CountersEventsProcessor);
        builder.Append(", SystemDiagnosticsMetricsEventsProcessor = ");
        builder.Append(SystemDiagnosticsMetricsEventsProcessor);
        builder.Append(", DebuggerWorkerEventsProcessor = ");
        builder.Append(DebuggerWorkerEventsProcessor);
        builder.Append(", Win32kEventsProcessor = ");
        builder.Append(Win32kEventsProcessor);
        builder.Append(", KernelEventsProcessor = ");
        builder.Append(KernelEventsProcessor);
        // Appending the array writes the array's ToString result rather than its items, and
        // reading the property builds a fresh filtered array each time.
        builder.Append(", RuntimeProcessors = ");
        builder.Append(RuntimeProcessors);
        return true;
    }

    /// <summary>
    /// Starts from the EqualityContract hash, then for each processor in declaration order
    /// multiplies by -1521134295 and adds that processor's hash, with null contributing 0. Overflow
    /// wraps in the default unchecked context. It covers the same members as Equals, so equal
    /// records hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        return (((((((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295
            + EqualityComparer<DotNetRundownProcessor>.Default.GetHashCode(DotNetRundownProcessor)) * -1521134295
            + EqualityComparer<DotNetRuntimeProcessor>.Default.GetHashCode(DotNetRuntimeProcessor)) * -1521134295
            + EqualityComparer<DiagnosticSourceParsedProcessor>.Default.GetHashCode(DiagnosticSourceParsedProcessor)) * -1521134295
            + EqualityComparer<CountersEventsProcessor>.Default.GetHashCode(CountersEventsProcessor)) * -1521134295
            + EqualityComparer<SystemDiagnosticsMetricsEventsProcessor>.Default.GetHashCode(SystemDiagnosticsMetricsEventsProcessor)) * -1521134295
            + EqualityComparer<DebuggerWorkerEventsProcessor>.Default.GetHashCode(DebuggerWorkerEventsProcessor)) * -1521134295
            + EqualityComparer<Win32kEventsProcessor>.Default.GetHashCode(Win32kEventsProcessor)) * -1521134295
            + EqualityComparer<KernelEventsProcessor>.Default.GetHashCode(KernelEventsProcessor);
    }

    /// <summary>
    /// True for the same reference; otherwise the other record must be non-null, share the
    /// EqualityContract, and match on all eight processors. The default comparer uses each
    /// processor type's own Equals, which is reference equality unless that type overrides it.
    /// RuntimeProcessors is not compared because it is derived from the others.
    /// </summary>
    public virtual bool Equals(Processors other)
    {
        return (object) this == other
               || other is not null
               && EqualityContract == other.EqualityContract
               && EqualityComparer<DotNetRundownProcessor>.Default.Equals(DotNetRundownProcessor, other.DotNetRundownProcessor)
               && EqualityComparer<DotNetRuntimeProcessor>.Default.Equals(DotNetRuntimeProcessor, other.DotNetRuntimeProcessor)
               && EqualityComparer<DiagnosticSourceParsedProcessor>.Default.Equals(DiagnosticSourceParsedProcessor, other.DiagnosticSourceParsedProcessor)
               && EqualityComparer<CountersEventsProcessor>.Default.Equals(CountersEventsProcessor, other.CountersEventsProcessor)
               && EqualityComparer<SystemDiagnosticsMetricsEventsProcessor>.Default.Equals(SystemDiagnosticsMetricsEventsProcessor, other.SystemDiagnosticsMetricsEventsProcessor)
               && EqualityComparer<DebuggerWorkerEventsProcessor>.Default.Equals(DebuggerWorkerEventsProcessor, other.DebuggerWorkerEventsProcessor)
               && EqualityComparer<Win32kEventsProcessor>.Default.Equals(Win32kEventsProcessor, other.Win32kEventsProcessor)
               && EqualityComparer<KernelEventsProcessor>.Default.Equals(KernelEventsProcessor, other.KernelEventsProcessor);
    }

    /// <summary>
    /// The out parameters follow the constructor's order, so deconstructing and passing the values
    /// back into the constructor rebuilds an equal record.
    /// </summary>
    public void Deconstruct(
        out DotNetRundownProcessor DotNetRundownProcessor,
        out DotNetRuntimeProcessor DotNetRuntimeProcessor,
        out DiagnosticSourceParsedProcessor DiagnosticSourceParsedProcessor,
        out CountersEventsProcessor CountersEventsProcessor,
        out SystemDiagnosticsMetricsEventsProcessor SystemDiagnosticsMetricsEventsProcessor,
        out DebuggerWorkerEventsProcessor DebuggerWorkerEventsProcessor,
        out Win32kEventsProcessor Win32kEventsProcessor,
        out KernelEventsProcessor KernelEventsProcessor
    )
    {
        DotNetRundownProcessor = this.DotNetRundownProcessor;
        DotNetRuntimeProcessor = this.DotNetRuntimeProcessor;
        DiagnosticSourceParsedProcessor = this.DiagnosticSourceParsedProcessor;
        CountersEventsProcessor = this.CountersEventsProcessor;
        SystemDiagnosticsMetricsEventsProcessor = this.SystemDiagnosticsMetricsEventsProcessor;
        DebuggerWorkerEventsProcessor = this.DebuggerWorkerEventsProcessor;
        Win32kEventsProcessor = this.Win32kEventsProcessor;
        KernelEventsProcessor = this.KernelEventsProcessor;
    }
}
