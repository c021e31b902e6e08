// Stands in for the Armature DI container's Treat<T>() rule: how T is to be built.
using System;
using BeatyBit.Armature.Core;

namespace BeatyBit.Armature
{
  /// <summary>
  /// Registers T under the tag as soon as it is built, then every As method stores a factory in
  /// that registration and returns a FinalTuner over it.
  /// </summary>
  public class TreatingTuner<T>
  {
    private readonly Builder myBuilder;
    private readonly Registration myRegistration;

    public TreatingTuner(Builder builder, object tag)
    {
      myBuilder = builder;
      myRegistration = builder.Register(typeof(T), tag);
    }

    private FinalTuner Use(Func<Builder, object> factory)
    {
      myRegistration.Factory = factory;
      return new FinalTuner(myRegistration);
    }

    public FinalTuner AsCreated<TImpl>() => Use(b => b.Construct(typeof(TImpl), myRegistration));

    public FinalTuner AsIs() => Use(b => b.Construct(typeof(T), myRegistration));

    public FinalTuner AsInstance(T instance) => Use(_ => instance);

    public FinalTuner As<TOther>() => Use(b => b.BuildUnit(typeof(TOther)));

    public FinalTuner AsCreatedWith(Func<T> factory) => Use(_ => factory());

    public FinalTuner AsCreatedWith<T1>(Func<T1, T> factory) => Use(b => factory((T1) b.BuildUnit(typeof(T1))));

    public FinalTuner AsCreatedWith<T1, T2>(Func<T1, T2, T> factory) =>
      Use(b => factory((T1) b.BuildUnit(typeof(T1)), (T2) b.BuildUnit(typeof(T2))));

    // With a tag: the implementation or the other type registered under that tag.
    public FinalTuner AsCreated<TImpl>(object tag) => tag == null ? AsCreated<TImpl>() : As<TImpl>(tag);

    public FinalTuner As<TOther>(object tag) => Use(b => b.BuildUnit(typeof(TOther), tag));
  }
}
