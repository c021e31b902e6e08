using System.Diagnostics.CodeAnalysis;

namespace DPA.Core.DataCollector.Dal.Sampling;

/// <summary>
/// https://learn.microsoft.com/en-us/dotnet/api/microsoft.diagnostics.tracing.parsers.kernel.kerneltraceeventparser.cswitchtaskguid
/// https://github.com/microsoft/perfview/blob/ac7f08016f859a09ad565d005df94328726fc674/src/TraceEvent/Parsers/KernelTraceEventParser.cs#L7780
/// </summary>  
[SuppressMessage("ReSharper", "InconsistentNaming")]
public readonly record struct CSwitch(
    uint CoreId,
    
    uint NewThreadId,
    
    uint OldThreadId,
    
    sbyte OldThreadWaitReason,
    
    sbyte OldThreadState
);
