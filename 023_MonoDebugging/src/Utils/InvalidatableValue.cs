/*
 * Caches a lazily built value and rebuilds it on access once a validity check fails or after
 * Reset. The Value getter calls IsValid(value); if that fails, it calls CreateValue, then
 * NewValueCreated, and then marks the cache as filled. SimpleInvalidatableValue supplies both
 * steps as delegates. TimestampedValue records a timestamp after each build and treats the value
 * as stale once the comparer rejects the current timestamp against the stored one.
 */
using System;

namespace Mono.Debugging.Utils
{
  public interface IInvalidatableValue<out TValue>
  {
    TValue Value { get; }

    bool IsValid();

    void Reset();
  }

  public abstract class InvalidatableValue<TValue> : IInvalidatableValue<TValue>
  {
    private TValue value;
    /// <summary>
    /// False until the first build and again after Reset; while it is false the stored value is
    /// never returned.
    /// </summary>
    private bool initialized;

    public TValue Value
    {
      get
      {
        if (initialized && IsValid(value))
          return value;

        // If the factory throws, value and initialized are left as they were, so the next access
        // tries the build again.
        value = CreateValue();
        NewValueCreated(value);
        initialized = true;
        return value;
      }
    }

    protected abstract TValue CreateValue();
    protected abstract bool IsValid(TValue value);
    protected abstract void NewValueCreated(TValue newValue);
    
    public bool IsValid()
    {
      return initialized && IsValid(value);
    }

    public void Reset()
    {
      // Only the flag is cleared, and the old value stays referenced until the next access
      // replaces it.
      initialized = false;
    }
  }

  public class SimpleInvalidatableValue<TValue> : InvalidatableValue<TValue>
  {
    private readonly Func<TValue, bool> myValidator;
    private readonly Func<TValue> myValueFactory;

    public SimpleInvalidatableValue(Func<TValue> valueFactory, Func<TValue, bool> validator)
    {
      myValueFactory = valueFactory;
      myValidator = validator;
    }

    protected override TValue CreateValue()
    {
      return myValueFactory();
    }

    protected override bool IsValid(TValue value)
    {
      return myValidator(value);
    }

    protected override void NewValueCreated(TValue newValue)
    {
    }
  }

  public class TimestampedValue<TValue, TTimestamp> : InvalidatableValue<TValue>
  {
    private readonly Func<TTimestamp, TTimestamp, bool> timestampComparer;
    private readonly Func<TTimestamp> targetTimestampProvider;
    private readonly Func<TValue> valueFactory;
    private TTimestamp timestamp;

    public TimestampedValue(
      Func<TTimestamp> targetTimestampProvider,
      Func<TTimestamp, TTimestamp, bool> timestampComparer,
      Func<TValue> valueFactory)
    {
      this.targetTimestampProvider = targetTimestampProvider;
      this.timestampComparer = timestampComparer;
      this.valueFactory = valueFactory;
    }

    protected override TValue CreateValue()
    {
      return valueFactory();
    }

    protected override bool IsValid(TValue value)
    {
      // The cached value is ignored and only timestamps count. Example: the value was built when
      // the provider returned 5, so 5 is stored. Once the provider returns 6, the int variant's
      // equality comparer yields false, and Value rebuilds and stores 6.
      return timestampComparer(targetTimestampProvider(), timestamp);
    }

    protected override void NewValueCreated(TValue newValue)
    {
      // The timestamp is read after the factory has run, so a change that happens during the build
      // ends up in the stored timestamp.
      timestamp = targetTimestampProvider();
    }
  }

  public class TimestampedValue<TValue> : TimestampedValue<TValue, int>
  {
    public TimestampedValue(Func<int> targetTimestampProvider, Func<TValue> valueFactory)
      : base(targetTimestampProvider, (i1, i2) => i1 == i2, valueFactory)
    {
    }
  }
}
