// Stand-in for the CLR debugging API binding's interface queries on COM objects: here plain casts between the stand-in interfaces.
namespace JetBrains.Debugger.CorApi.SharpGenUtil
{
  public static class ComObjectEx
  {
    /// <summary>The object as <typeparamref name="T"/>, or null when it does not implement it.</summary>
    public static T QI<T>(this object comObject) => comObject is T value ? value : default;

    /// <summary>The object as <typeparamref name="T"/>, or null when it does not implement it.</summary>
    public static T QueryInterfaceOrNull<T>(this object comObject) where T : class => comObject as T;

    /// <summary>The object as <typeparamref name="T"/>; throws when it does not implement it.</summary>
    public static T QueryInterface<T>(this object comObject) where T : class => (T)comObject;

    /// <summary>The object as <typeparamref name="T"/>; throws with the message when it does not implement it.</summary>
    public static T QIThrowError<T>(this object comObject, string message) where T : class =>
      comObject as T ?? throw new System.InvalidCastException(message);

    /// <summary>The object as <typeparamref name="T"/>; throws when it does not implement it.</summary>
    public static T QIStrong<T>(this object comObject) where T : class => (T)comObject;

    /// <summary>Whether the object implements <typeparamref name="T"/>.</summary>
    public static bool Is<T>(this object comObject) => comObject is T;
  }
}
