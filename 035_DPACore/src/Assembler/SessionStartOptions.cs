/*
 * Carries the flags and the optional root process filter that configure how a session starts. As a
 * struct with public mutable fields, each copy is changed independently.
 */
using JetBrains.Annotations;
using DPA.Core.Processing;

namespace DPA.Core.Assembler;

public struct SessionStartOptions(
    bool attachChildren, 
    bool onlyChildren, 
    bool underDebugging, 
    bool isAttach, 
    bool detacherRequired,
    [CanBeNull] MonitoringProcessFilter rootProcessFilter)
{
    /// <summary>
    /// Renders every option on one line for logging; a null RootProcessFilter prints as empty text.
    /// </summary>
    public override string ToString()
    {
        return $"" +
               $"AttachChildren: {AttachChildren} " +
               $"OnlyChildren:{OnlyChildren} " +
               $"UnderDebugging:{UnderDebugging} " +
               $"IsAttach:{IsAttach} " +
               $"DetacherRequired:{DetacherRequired} " +
               $"RootProcessFilter:{RootProcessFilter}"; 
    }

    public bool AttachChildren = attachChildren;

    public bool OnlyChildren = onlyChildren;

    public bool UnderDebugging = underDebugging;

    public bool IsAttach = isAttach;

    public bool DetacherRequired = detacherRequired;

    [CanBeNull]
    public MonitoringProcessFilter RootProcessFilter = rootProcessFilter;
}
