/*
 * Provides exactly three named priority tokens as static singletons. The private constructor
 * prevents any other instances, and since Equals is not overridden, tokens compare by reference.
 */
using System;
using System.Diagnostics;
using JetBrains.Annotations;

namespace DPA.Core.Assembler
{
  [DebuggerDisplay("{myName}")]
  public class SchedulerPriorityTokens
  {
    public static SchedulerPriorityTokens SchedulerLowPriorityToken { get; } = new("SchedulerLowPriorityToken");
    public static SchedulerPriorityTokens SchedulerHighPriorityToken { get; } = new("SchedulerHighPriorityToken");
    public static SchedulerPriorityTokens SchedulerUrgentPriorityToken { get; } = new("SchedulerUrgentPriorityToken");

    private readonly string myName;

    /// <summary>
    /// A null name throws ArgumentNullException; the name is what ToString returns and what the
    /// debugger display shows.
    /// </summary>
    private SchedulerPriorityTokens([NotNull] string name)
    {
      myName = name ?? throw new ArgumentNullException(nameof(name));
    }

    public override string ToString()
    {
      return myName;
    }
  }
}
