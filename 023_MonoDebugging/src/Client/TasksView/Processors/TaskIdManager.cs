/*
 * Assigns ids to tasks, keeping ids tasks already have and numbering the rest. Tasks are grouped
 * by an app domain id that derived types supply. Within each domain, tasks with a nonzero id keep
 * it, and the others are numbered after that domain's task id counter. The counter is read through
 * the frame that BestFrameSelector picks for the domain. In live sessions the counter and every
 * new id are also written back through that frame; otherwise the new ids exist only in the
 * returned map. An exception inside one domain's processing is logged and does not stop the other
 * domains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using JetBrains.Collections;
using JetBrains.Diagnostics;
using JetBrains.Util;
using JetBrains.Util.Extension;
using JetBrains.Util.Logging;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.TypeSystem;
using Mono.Debugging.Utils;
using CollectionUtil = JetBrains.Util.CollectionUtil;

namespace Mono.Debugging.Client.TasksView.Processors
{
  public abstract class TaskIdManager<TValue>
    where TValue : class
  {
    [NotNull] private IDebuggerSessionInternal mySession;
    [NotNull] private ITypeUniverse myTypeUniverse;
    [NotNull] private IValueFactory<TValue> myValueFactory;

    [NotNull] private readonly ILogger myLogger;
    [NotNull] private readonly AppDomainToStackFrameMap myMap;

    protected TaskIdManager(
      [NotNull] IDebuggerSessionInternal debuggerSession,
      [NotNull] ITypeUniverse typeUniverse,
      [NotNull] BestFrameSelector frameSelector,
      [NotNull] IValueFactory<TValue> valueFactory)
    {
      mySession = debuggerSession;
      myTypeUniverse = typeUniverse;
      myValueFactory = valueFactory;

      myLogger = Logger.GetLogger<TaskIdManager<TValue>>();
      myMap = new AppDomainToStackFrameMap(mySession, frameSelector);
    }

    [NotNull]
    public IReadOnlyDictionary<TaskDecorator<TValue>, int> GetTaskIds(
      [NotNull] IEnumerable<TaskDecorator<TValue>> tasks,
      [NotNull] IValueFetchOptions options)
    {
      var result = new Dictionary<TaskDecorator<TValue>, int>();

      foreach (var grouping in tasks.GroupBy(GetAppDomainId))
        foreach (var (task, id) in ProcessTasksInAppDomainSafe(grouping, options))
          result.Add(task, id);

      return result;
    }

    protected abstract ulong GetAppDomainId([NotNull] TaskDecorator<TValue> task);

    [NotNull]
    private IDictionary<TaskDecorator<TValue>, int> ProcessTasksInAppDomainSafe(
      [NotNull] IGrouping<ulong, TaskDecorator<TValue>> grouping,
      [NotNull] IValueFetchOptions options)
    {
      // COM and interpreter errors are logged as warnings and any other exception as an error.
      // Either way the whole domain yields an empty map, dropping even ids that were read
      // successfully. One such case is a task listed twice in the group, which makes the Add in
      // Split throw.
      try
      {
        return ProcessTasksInAppDomain(grouping, options);
      }
      catch (Exception e) when (e is COMException || e is InterpreterException)
      {
        myLogger.Warn(e, mes: $"Error during Task Id calculation in domain: {grouping.Key}");
      }
      catch (Exception ex)
      {
        myLogger.Error(ex, $"Error during Task Id calculation in domain: {grouping.Key}");
      }

      return EmptyDictionary<TaskDecorator<TValue>, int>.InstanceDictionary;
    }

    [NotNull]
    private IDictionary<TaskDecorator<TValue>, int> ProcessTasksInAppDomain(
      [NotNull] IGrouping<ulong, TaskDecorator<TValue>> grouping,
      [NotNull] IValueFetchOptions options)
    {
      var (result, noId) = Split(grouping);
      
      // Every task already has an id, so no frame lookup or debuggee access is needed.
      if (noId.IsEmpty())
        return result;
      
      CalculateIdForTasksSafe(grouping.Key, result, noId, options);

      return result;
    }

    private static (Dictionary<TaskDecorator<TValue>, int> idDefined, IList<TaskDecorator<TValue>> idNotDefined) Split(
      [NotNull] IGrouping<ulong, TaskDecorator<TValue>> grouping)
    {
      var result = new Dictionary<TaskDecorator<TValue>, int>();
      List<TaskDecorator<TValue>> noId = null;
      
      foreach (var task in grouping)
      {
        var taskId = task.GetId();
        // Zero, the default, marks a task that has no id yet.
        if (taskId != default)
        {
          result.Add(task, taskId);
        }
        else
        {
          noId ??= new List<TaskDecorator<TValue>>();
          noId.Add(task);
        }
      }

      // The shared empty list avoids an allocation when every task in the group already has an id.
      return (result, noId ?? EmptyList<TaskDecorator<TValue>>.InstanceList);
    }

    private void CalculateIdForTasksSafe(
      ulong appDomainId,
      [NotNull] Dictionary<TaskDecorator<TValue>, int> taskToIdMap,
      [NotNull] ICollection<TaskDecorator<TValue>> tasksWithoutId,
      [NotNull] IValueFetchOptions options)
    {
      // Unlike the outer wrapper, a failure here keeps taskToIdMap. That map already holds the
      // known ids plus any ids assigned before the exception.
      try
      {
        CalculateIdForTasks(appDomainId, taskToIdMap, tasksWithoutId, options);
      }
      catch (Exception e) when (e is COMException || e is InterpreterException)
      {
        myLogger.Warn(e, mes: $"Error during Task Id calculation in domain: {appDomainId}");
      }
      catch (Exception ex)
      {
        myLogger.Error(ex, $"Error during Task Id calculation in domain: {appDomainId}");
      }
    }

    private void CalculateIdForTasks(
      ulong appDomainId,
      [NotNull] Dictionary<TaskDecorator<TValue>, int> taskToIdMap,
      [NotNull] ICollection<TaskDecorator<TValue>> tasksWithoutId,
      [NotNull] IValueFetchOptions options)
    {
      var stackFrame = myMap.GetStackFrameFor(appDomainId);
      if (stackFrame == null)
      {
        myLogger.Info($"Stack frame for AppDomain: {appDomainId} was not found, some task will have ID missing");
        return;
      }

      // Example: the counter reads 5 and three tasks lack ids. In a live session the counter is
      // first set to 8, reserving the whole range before any task is touched. The tasks then get
      // 6, 7 and 8.
      int idCounter = GetTaskIdCounter(stackFrame, options);

      // Only live sessions write to the debuggee; other kinds compute the same numbers but keep
      // them only in the returned map.
      bool modifyTask = mySession.DebugKind == DebuggerOptions.DebugKind.Live;
      if (modifyTask)
        SetTaskIdCounter(stackFrame, idCounter + tasksWithoutId.Count, options);

      foreach (var task in tasksWithoutId)
      {
        int id = ++idCounter;
        if (modifyTask)
          SetTaskId(task, id, stackFrame);

        taskToIdMap[task] = id;
      }
    }

    private int GetTaskIdCounter([NotNull] IStackFrame stackFrame, [NotNull] IValueFetchOptions options) =>
      TaskDecorator<TValue>.GetTaskIdCounter(stackFrame, myTypeUniverse, options);

    private void SetTaskIdCounter([NotNull] IStackFrame stackFrame, int value, [NotNull] IValueFetchOptions options) =>
      TaskDecorator<TValue>.SetTaskIdCounter(value, stackFrame, myTypeUniverse, myValueFactory, options);

    /// <summary>
    /// Virtual, so a derived manager can change how an id is stored on a task.
    /// </summary>
    protected virtual void SetTaskId([NotNull] TaskDecorator<TValue> task, int id, [NotNull] IStackFrame frame)
    {
      task.SetId(id, frame);
    }

    private class AppDomainToStackFrameMap
    {
      /// <summary>
      /// Per-domain best frames, held in a session timestamped value whose factory calls
      /// SelectPerDomain with the default comparer.
      /// </summary>
      private readonly TimestampedValue<Dictionary<ulong, IStackFrame>> myMap;

      public AppDomainToStackFrameMap([NotNull] IDebuggerSessionInternal session, [NotNull] BestFrameSelector frameSelector)
      {
        myMap = session.CreateTimestampedValue(() => frameSelector.SelectPerDomain());
      }

      [CanBeNull]
      public IStackFrame GetStackFrameFor(ulong appDomainId)
      {
        // Null when the selector found no usable frame in that domain.
        return myMap.Value.TryGetValue(appDomainId);
      }
    }
  }
}
