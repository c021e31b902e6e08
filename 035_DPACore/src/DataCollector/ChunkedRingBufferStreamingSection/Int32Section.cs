/*
 * Decodes each element of an indexable streaming section as a 32-bit integer via the reader's
 * ReadInt32; anything else about the section is inherited from the base class.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Common.Util.MemoryMappedStorage;
using JetBrains.Diagnostics;
using JetBrains.Threading;
using JetBrains.Lifetimes;
using JetBrains.Common.MemoryMappedStorage;

namespace DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;

public class Int32Section : IndexableStreamingSection<Int32>
{
  public Int32Section(Lifetime lifetime, [NotNull] IReadonlyMemoryMappedSection section) : base(lifetime, section)
  {
  }

  protected override Int32 ReadElement(IBlittableContentReader reader)
  {
    return reader.ReadInt32();
  }
}
