using JetBrains.Lifetimes;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Client.ObjectId
{
  /// <summary>
  /// Gives objects of the debuggee labels that follow them while they live.
  /// </summary>
  public interface IObjectIdManager
  {
    bool IsValueSupported(IValue value, IValueFetchOptions options);

    /// <summary>Labels the value's object; returns the label.</summary>
    string MakeObjectId(IValue value, string label, bool isStrongReference = false);

    void RemoveObjectId(IValue value);

    /// <summary>The label of the value's object; null when it has none.</summary>
    string GetObjectId(IValue value, IValueFetchOptions options);

    /// <summary>Looks the labelled objects up again after the debuggee ran.</summary>
    void RefreshHandles();

    void RegisterObjectIdListener(IObjectIdListener listener, Lifetime lifetime);
  }
}
