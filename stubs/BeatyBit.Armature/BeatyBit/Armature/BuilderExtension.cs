// Stands in for the Armature DI container's Builder extensions: Treat, Build and UsingTag.
using BeatyBit.Armature.Core;

namespace BeatyBit.Armature
{
  public static class BuilderExtension
  {
    public static TreatingTuner<T> Treat<T>(this Builder builder, object tag = null) => new TreatingTuner<T>(builder, tag);

    public static T Build<T>(this Builder builder) => (T) builder.BuildUnit(typeof(T));

    public static TaggedBuilder UsingTag(this Builder builder, object tag) => new TaggedBuilder(builder, tag);
  }
}
