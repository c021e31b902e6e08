/*
 * A BreakEvent that targets exceptions by type name. Flags set once in the constructor choose
 * whether subclasses count and which cases break: thrown in user or external code, handled by user
 * or other code, or unhandled. It also keeps the Lifetime it was given.
 */
using System;
using JetBrains.Lifetimes;

namespace Mono.Debugging.Client
{
  [Serializable]
  public class Catchpoint : BreakEvent
  {
    public Lifetime Lifetime { get; }
    
    public string ExceptionName { get; }
    public bool IncludeSubclasses { get; }
    public bool BreakIfThrownInUserCode { get; }
    public bool BreakIfThrownInExternalCode { get; }
    public bool BreakIfHandledByUserCode { get; }
    public bool BreakIfHandledByOtherCode { get; }
    public bool BreakIfUnhandled { get; }

    public Catchpoint(
        Lifetime lifetime, 
        string exceptionName,
        bool includeSubclasses,
        bool breakIfThrownInUserCode,
        bool breakIfThrownInExternalCode,
        bool breakIfHandledByUserCode,
        bool breakIfHandledByOtherCode,
        bool breakIfUnhandled)
    {
      Lifetime = lifetime;
      ExceptionName = exceptionName;
      IncludeSubclasses = includeSubclasses;
      BreakIfThrownInUserCode = breakIfThrownInUserCode;
      BreakIfThrownInExternalCode = breakIfThrownInExternalCode;
      BreakIfHandledByUserCode = breakIfHandledByUserCode;
      BreakIfHandledByOtherCode = breakIfHandledByOtherCode;
      BreakIfUnhandled = breakIfUnhandled;
    }

    public override string ToString()
    {
      // Names the exception type, unlike the base BreakEvent text.
      return "Catchpoint for type " + ExceptionName;
    }
  }
}
