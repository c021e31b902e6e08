// Stands in for the Armature DI container's UsingTag(): builds units registered under one tag.
using BeatyBit.Armature.Core;

namespace BeatyBit.Armature
{
  public readonly struct TaggedBuilder
  {
    private readonly Builder myBuilder;
    private readonly object myTag;

    public TaggedBuilder(Builder builder, object tag)
    {
      myBuilder = builder;
      myTag = tag;
    }

    public T Build<T>() => (T) myBuilder.BuildUnit(typeof(T), myTag);
  }
}
