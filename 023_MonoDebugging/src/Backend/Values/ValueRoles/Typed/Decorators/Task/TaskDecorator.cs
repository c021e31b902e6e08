/*
 * Reads and writes the internal state of tasks in the debugged process through their private
 * fields: the id, the state flags, the action, the continuation object and the parent. Every
 * instance read goes through TaskRole, so a ValueTask is handled by reading the same fields from
 * the task it wraps. GetTaskIdCounter and SetTaskIdCounter work on Task's static id counter in the
 * frame's app domain rather than on an instance. A nested creator, a session component, attaches
 * the decorator to the four task types and supplies the value factory used for writes.
 */
using System;
using Autofac;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueRoles.Typed;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.TypeSystem;
using Mono.Debugging.TypeSystem.Utils;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task
{
  /// <summary>
  /// Wraps an object role for a Task, Task&lt;T&gt;, ValueTask or ValueTask&lt;T&gt; in the
  /// debugged process and reads or writes its private fields by name (m_taskId, m_stateFlags,
  /// m_action and others; for a ValueTask, those of the task it wraps).
  /// </summary>
  public class TaskDecorator<TValue> : ObjectValueRoleDecorator<TValue> where TValue : class
  {
    /// <summary>
    /// Builds the primitive values in the debuggee that SetId assigns.
    /// </summary>
    [NotNull] private readonly IValueFactory<TValue> myValueFactory;

    [DebuggerSessionComponent]
    private class DecoratorCreator : IObjectValueRoleDecoratorCreator<TValue>
    {
      [NotNull] private readonly IValueFactory<TValue> myValueFactory;

      public DecoratorCreator([NotNull] IValueFactory<TValue> valueFactory)
      {
        myValueFactory = valueFactory;
      }

      [NotNull]
      [ItemNotNull]
      public System.Collections.Generic.IEnumerable<Relation> GetRelations()
      {
        yield return Relation.Is("System.Threading.Tasks.Task");
        yield return Relation.Is("System.Threading.Tasks.Task`1");
        yield return Relation.Is("System.Threading.Tasks.ValueTask");
        yield return Relation.Is("System.Threading.Tasks.ValueTask`1");
      }

      [NotNull]
      public IObjectValueRole<TValue> Create([NotNull] IObjectValueRole<TValue> objectValueRole)
      {
        return new TaskDecorator<TValue>(objectValueRole, myValueFactory);
      }
    }


    public TaskDecorator([NotNull] IObjectValueRole<TValue> valueRole, [NotNull] IValueFactory<TValue> valueFactory)
      : base(valueRole)
    {
      myValueFactory = valueFactory;
    }

    /// <summary>
    /// The role holding the task fields: a ValueTask has none itself, so they are read from the task
    /// in its _obj field, and one that wraps no task gives a value error.
    /// </summary>
    [NotNull]
    private IObjectValueRole<TValue> TaskRole =>
      Type.Is("System.Threading.Tasks.ValueTask") || Type.Is("System.Threading.Tasks.ValueTask`1")
        ? this.GetInstanceFieldReferenceOrThrow("_obj").AsTask(CreationOptions)
        : this;

    public int GetId()
    {
      IValueReference<TValue> idFieldReference = GetIdFieldReference();

      // GetPrimitive<int> reads m_taskId as an int directly, unlike GetStateFlags, which converts
      // an untyped value.
      return idFieldReference.AsPrimitive(CreationOptions).GetPrimitive<int>();
    }

    public void SetId(int value, IStackFrame frame)
    {
      var idFieldReference = GetIdFieldReference();

      var valueToAssign = myValueFactory.CreatePrimitive(frame, CreationOptions, value);
      // The new id is first made as a primitive in the given frame, since the field reference
      // takes a debuggee value rather than a plain int.
      idFieldReference.SetValue(valueToAssign, CreationOptions);
    }

    [NotNull]
    public IFieldValueReference<TValue> GetIdFieldReference()
    {
      return TaskRole.GetInstanceFieldReferenceOrThrow("m_taskId");
    }

    public static int GetTaskIdCounter(
      [NotNull] IStackFrame frame,
      [NotNull] ITypeUniverse typeUniverse,
      [NotNull] IValueFetchOptions options)
    {
      var valueReference = GetIdCounterFieldReference(frame, typeUniverse);
      return valueReference.AsPrimitive(options).GetPrimitive<int>();
    }

    public static void SetTaskIdCounter(
      int value,
      IStackFrame frame,
      ITypeUniverse typeUniverse,
      IValueFactory<TValue> valueFactory,
      IValueFetchOptions options)
    {
      var valueReference = GetIdCounterFieldReference(frame, typeUniverse);

      var valueToAssign = valueFactory.CreatePrimitive(frame, options, value);
      valueReference.SetValue(valueToAssign, options);
    }

    [CanBeNull]
    public IObjectValueRole<TValue> GetContinuationObject()
    {
      return TaskRole.GetInstanceFieldReferenceOrThrow("m_continuationObject").AsObjectSafe(CreationOptions);
    }

    [CanBeNull]
    public IDelegateValueRole<TValue> GetAction()
    {
      return TaskRole.GetInstanceFieldReferenceOrThrow("m_action").AsDelegateSafe(CreationOptions);
    }

    [NotNull]
    private static IValueReference<TValue> GetIdCounterFieldReference(
      [NotNull] IStackFrame frame,
      [NotNull] ITypeUniverse typeUniverse)
    {
      // Task is looked up by name in the frame's app domain and cast to a reified type to reach
      // its static field. A result that is not reified makes the cast throw InvalidCastException.
      var taskType = (IReifiedType<TValue>) typeUniverse.GetReifiedTypeStrict(frame.GetAppDomainId(), "System.Threading.Tasks.Task");
      return taskType.GetStaticFieldReferenceOrThrow(frame, "s_taskIdCounter");
    }

    [CanBeNull]
    public TaskDecorator<TValue> GetParent()
    {
      // The m_contingentProperties path is tried first and the direct m_parent field second. The
      // result is null when neither yields a parent task.
      return GetParentCore() ?? GetParentFramework();
    }

    [CanBeNull]
    private TaskDecorator<TValue> GetParentCore()
    {
      // A missing field gives null here instead of throwing, so a task layout without contingent
      // properties falls through to the other path.
      var contingentProperties = TaskRole.GetInstanceFieldReference("m_contingentProperties");
      if (contingentProperties == null)
      {
        return null;
      }

      var contingentPropertiesObject = contingentProperties.AsObjectSafe(CreationOptions);
      // When the properties object is absent or has no m_parent, there is no parent on this path.
      var parentReference = contingentPropertiesObject?.GetInstanceFieldReference("m_parent", false);
      if (parentReference == null)
      {
        return null;
      }

      return parentReference.AsTaskSafe(CreationOptions);
    }

    [CanBeNull]
    private TaskDecorator<TValue> GetParentFramework()
    {
      var parentReference = TaskRole.GetInstanceFieldReference("m_parent");
      if (parentReference == null) return null;

      return parentReference.AsTaskSafe(CreationOptions);
    }

    public System.Threading.Tasks.TaskCreationOptions GetCreationOptions()
    {
      int stateFlags = GetStateFlags();
      // Each getter masks a different range of the same m_stateFlags value. For flags 0x00010208,
      // the public options are 0x08, the internal options 0x0200 and the state 0x00010000.
      return (System.Threading.Tasks.TaskCreationOptions) (stateFlags & PUBLIC_TASK_CREATION_OPTIONS_MASK);
    }

    public TaskStateFlags GetState()
    {
      int stateFlags = GetStateFlags();
      return (TaskStateFlags) (stateFlags & TASK_STATE_MASK);
    }

    public InternalTaskOptions GetInternalTaskOptions()
    {
      int stateFlags = GetStateFlags();
      return (InternalTaskOptions) (stateFlags & INTERNAL_TASK_CREATION_OPTIONS_MASK);
    }

    private int GetStateFlags()
    {
      var stateFlagsReference = TaskRole.GetInstanceFieldReferenceOrThrow("m_stateFlags");
      var tStateFlags = stateFlagsReference.AsPrimitive(CreationOptions).GetPrimitive();

      // The primitive arrives untyped, so Convert.ToInt32 gives the int that the masks work on.
      return Convert.ToInt32(tStateFlags);
    }

    /// <summary>
    /// The state mask leaves out the top bit, so 0x80000000 never appears in GetState's result.
    /// </summary>
    private const int TASK_STATE_MASK = 0x7FFF0000;

    private const int INTERNAL_TASK_CREATION_OPTIONS_MASK = 0x0000FF00;

    private const int PUBLIC_TASK_CREATION_OPTIONS_MASK = 0x000000FF;
  }
}
