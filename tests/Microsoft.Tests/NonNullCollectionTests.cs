/*
 * Checks that every way of adding to a NonNullCollection rejects null and calls ItemAdded once for
 * each item it accepts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.WinForms.Utilities.Shared;

namespace Microsoft.Tests
{
  public class NonNullCollectionTests
  {
    private sealed class Names : NonNullCollection<string>
    {
      public readonly List<string> Added = new List<string>();
      protected override void ItemAdded(string item) => Added.Add(item);
    }

    [Fact]
    public void EveryAddPathRejectsNullAndReportsWhatWasAdded()
    {
      // The collection initializer goes through Add, so "a" is reported too.
      var names = new Names { "a" };
      names.Insert(0, "b");
      // After the insert the list is b, a, so this replaces "a" with "c"; the replacement is still
      // reported as added.
      names[1] = "c";
      ((IList) names).Add("d");

      Assert.Throws<ArgumentNullException>(() => names.Add(null));
      Assert.Throws<ArgumentNullException>(() => names[0] = null);
      // A non-string through the non-generic IList is rejected with the same exception as null.
      Assert.Throws<ArgumentNullException>(() => ((IList) names).Add(42));
      // "e" is taken before the null stops the range, so it stays in the list and in the report.
      Assert.Throws<ArgumentNullException>(() => names.AddRange(new[] { "e", null }));

      Assert.Equal(new[] { "b", "c", "d", "e" }, names);
      // "a" is reported even though it was later replaced.
      Assert.Equal(new[] { "a", "b", "c", "d", "e" }, names.Added);
    }
  }
}
