/*
 * Exposes a set of format specifier strings; being a set, it holds no duplicates.
 */
using System.Collections.Generic;

namespace Mono.Debugging.Backend.Values.ValueReferences {
  public interface IFormatSpecifiersOwner {
    ISet<string> FormatSpecifiers { get; }
  }
}
