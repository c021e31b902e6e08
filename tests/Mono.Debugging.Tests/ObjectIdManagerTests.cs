/*
 * Checks that ObjectIdManager keeps labels with their objects when the addresses change. Heap maps
 * each string to an address the test sets and makes references that answer their value and label.
 * The test marks "first" at 1 and "second" at 2, then moves them to 2 and 3 before RefreshHandles.
 */
using System.Collections.Generic;
using JetBrains.Util.Logging;
using Mono.Debugging.Backend.ObjectId;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client;
using static Mono.Debugging.Tests.ILCodeInterpreterTests;

namespace Mono.Debugging.Tests
{
  public class ObjectIdManagerTests
  {
    /// <summary>Plays the engine's heap: each object sits at the address the test gives it.</summary>
    private class Heap : IObjectIdSupport<string>
    {
      public readonly Dictionary<string, ulong> Addresses = new Dictionary<string, ulong>();

      public bool IsValueSupported(string value) => true;

      /// <summary>
      /// The dictionary indexer throws KeyNotFoundException for a value that was never given an
      /// address.
      /// </summary>
      public ulong GetAddress(string value) => Addresses[value];

      public IUserVariableReference<string> CreateReference(string value, string label, bool isStrongReference) =>
        Answers.Create<IUserVariableReference<string>>(name => name switch { "GetValue" => value, "get_Label" => label, _ => null });
    }

    [Fact]
    public void MarkedObjectsKeepTheirLabelsWhenACollectionMovesOneOntoTheOthersOldAddress()
    {
      var heap = new Heap { Addresses = { ["first"] = 1, ["second"] = 2 } };
      var manager = new ObjectIdManager<string>(Logger.GetLogger<ObjectIdManagerTests>())
      {
        Support = heap,
        DebuggerSession = Answers.Create<IDebuggerSessionInternal>(_ => null)
      };
      foreach (var (value, label) in new[] { ("first", "$1"), ("second", "$2") })
        manager.MakeObjectId(Answers.Create<IValueReference<string>>(name => name == "GetValue" ? value : null), label, true);

      // Address 2 held "second" under $2 and now holds "first", so labels must follow the objects
      // and not their old addresses.
      heap.Addresses["first"] = 2;
      heap.Addresses["second"] = 3;
      manager.RefreshHandles();

      Assert.Equal("$1", manager.GetObjectId("first"));
      Assert.Equal("$2", manager.GetObjectId("second"));
    }
  }
}
