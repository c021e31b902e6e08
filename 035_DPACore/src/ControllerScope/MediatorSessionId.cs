/*
 * Wraps a long session number. It prints as the bare number, converts back to long only
 * explicitly, and reserves -1 for the Empty value.
 */
using System.Diagnostics.CodeAnalysis;

namespace DPA.Core.ControllerScope
{
  public readonly struct MediatorSessionId
  {
    /// <summary>
    /// The generator in this project starts numbering at 1, so -1 never collides with a generated
    /// id.
    /// </summary>
    public static readonly MediatorSessionId Empty = new MediatorSessionId(-1);
    private readonly long myValue;

    public MediatorSessionId(long value)
    {
      myValue = value;
    }

    public static explicit operator long(MediatorSessionId id)
    {
      return id.myValue;
    }

    [SuppressMessage("ReSharper", "BaseObjectToString")]
    public override string ToString()
    {
      return myValue.ToString();
    }
  }
}
