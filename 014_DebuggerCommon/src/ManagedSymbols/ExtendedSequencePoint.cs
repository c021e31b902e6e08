/*
 * Immutable pairing of a symbol sequence point with the IL instructions it covers.
 * CompositeSequencePoint reads the point's span, offset, document and hidden flag, and appends
 * these instructions when merging.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Debugger.Common.ManagedSymbols
{
  public struct ExtendedSequencePoint
  {
    public IManagedSequencePoint SequencePoint { get; }
    public IReadOnlyList<ExtendedInstruction> Instructions { get; }

    public ExtendedSequencePoint([NotNull] IManagedSequencePoint sequencePoint, [NotNull] IReadOnlyList<ExtendedInstruction> instructions)
    {
      SequencePoint = sequencePoint;
      Instructions = instructions;
    }

    // as public constructor
    public static ExtendedSequencePoint Create([NotNull] IManagedSequencePoint sequencePoint, [NotNull] IReadOnlyList<ExtendedInstruction> instructions)
    {
      return new ExtendedSequencePoint(sequencePoint, instructions);
    }
  }
}
