/*
 * Extension helpers that route debugger value actions to their collaborators. Object-id labels go
 * through an object-id manager, data breakpoints through a breakpoint service, and assignment
 * through expression evaluation in a stack frame; cache resets are handled here as well. Most
 * methods first test whether the entity implements a narrower interface, such as value, writeable
 * value or cached value. When it does not, they return false or null, or raise a read-only error.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.ObjectId;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Client.Values
{
  public static class IValueEntityEx
  {
    private static readonly ILogger ourLog = Logger.GetLogger(typeof(IValueEntityEx));

    /// <summary>
    /// Values that do not implement the writeable interface count as not writeable.
    /// </summary>
    public static bool IsWriteable(this IValue value)
    {
      var writeableValue = value as IWriteableValue;
      return writeableValue != null && writeableValue.IsWriteable;
    }
    
    /// <summary>
    /// Only values can be marked; groups and other entities return false without consulting the
    /// manager.
    /// </summary>
    public static bool CanBeMarked(this IValueEntity valueEntity, IObjectIdManager objectIdManager, IValueFetchOptions options)
    {
      var value = valueEntity as IValue;
      return value != null && objectIdManager.IsValueSupported(value, options);
    }
    
    [CanBeNull]
    public static string GetLabel(this IValueEntity valueEntity, IObjectIdManager objectIdManager, IValueFetchOptions options)
    {
      // The lookup is timed in a perf scope disposed when the method returns; entities that are
      // not values get a null label.
      using var _ = PerfStatCookie.MeasureScope("GetLabel");
      
      var value = valueEntity as IValue;
      if (value != null)
        return objectIdManager.GetObjectId(value, options);
      
      return null;
    }
    
    [NotNull]
    public static string MarkObject(this IValue valueEntity, string label, IObjectIdManager objectIdManager)
    {
      return objectIdManager.MakeObjectId(valueEntity, label);
    }
    
    public static void UnMarkObject(this IValue valueEntity, IObjectIdManager objectIdManager)
    {
      objectIdManager.RemoveObjectId(valueEntity);
    }
    
    public static DataBreakpoint SetDataBreakpoint(this IValue value, IDataBreakpoints dataBreakpoints)
    {
      return dataBreakpoints.SetDataBreakpoint(value);
    }
    
    public static void RemoveDataBreakpoint(this IValue value, IDataBreakpoints dataBreakpoints)
    {
      dataBreakpoints.RemoveDataBreakpoint(value);
    }

    /// <summary>
    /// Both branches raise the same read-only error, whether the value is writeable-capable but
    /// locked or not writeable at all. The check runs first, so the expression is never evaluated
    /// for a read-only target.
    /// </summary>
    public static void SetValueFromExpression(this IValue value, string expression,
      IStackFrame frame, IEvaluationOptions options)
    {
      if (value is IWriteableValue writeableValue)
      {
        if (!writeableValue.IsWriteable)
          throw ValueErrors.ReadOnlyReference("The value is read-only");
        var evaluated = frame.EvaluateExpression(expression, options);
        writeableValue.SetValueFrom(evaluated, options);
      }
      else
      {
        throw ValueErrors.ReadOnlyReference("The value is read-only");
      }
    }


    public static IReifiedType GetReifiedType(this IValue value, IValueFetchOptions options)
    {
      return value.GetPrimaryRole(options).ReifiedType;
    }

    /// <summary>
    /// Returns the same entity under the caller's static type so calls can be chained; entities
    /// without a cache pass through untouched.
    /// </summary>
    public static TValueEntity ResetCache<TValueEntity>(this TValueEntity entity)
      where TValueEntity : IValueEntity
    {
      if (entity is ICachedValue cachedValue)
        cachedValue.ResetCache();

      return entity;
    }
    
    /// <summary>
    /// Swallows every exception from the role lookup and returns null instead, so callers must
    /// check for null.
    /// </summary>
    public static IValueRole GetPrimaryRoleNoThrow(this IValue value, IValueFetchOptions options)
    {
      try
      {
        return value.GetPrimaryRole(options);
      }
      catch (Exception)
      {
        return null;
      }
    }
  }
}
