/*
 * Base class for dependency scopes. It builds an Armature Builder chained to parent builders and
 * adds rules for choosing constructors and building arguments. Object creation is refused once the
 * scope's lifetime has ended. The lifetime itself is registered so components can depend on it.
 * When the lifetime ends, the instantiations and registrations recorded by RegistrationLogger are
 * printed.
 */
using BeatyBit.Armature;
using BeatyBit.Armature.Core;
using JetBrains.Lifetimes;
using System;

namespace DPA.Core.Assembler {
  public class StandardScope {
    public readonly Builder Builder;
    public readonly ArmatureRegistrationLogger RegistrationLogger = new ArmatureRegistrationLogger();

    /// <summary>
    /// First action in the constructor-selection chain. While the lifetime is alive it does nothing
    /// and the chain moves on; after the lifetime ends it throws and stops the build.
    /// </summary>
    class CheckScopeLifetimeAction : IBuildAction {
      private Lifetime lifetime;

      public CheckScopeLifetimeAction(Lifetime lifetime) {
        this.lifetime = lifetime;
      }

      public void Process(IBuildSession buildSession) {
        if (lifetime.IsNotAlive) {
          throw new OperationCanceledException($"buildSession cancelled due to lifetime {lifetime.Id} expiration");
        }
      }

      public void PostProcess(IBuildSession buildSession) { }
    }

    protected StandardScope(Lifetime lifetime, params Builder[] parentBuilders) {
      Builder = CreateStandardInjector(parentBuilders, RegistrationLogger, lifetime);
      lifetime.OnTermination(() => {
        ArmatureRegistrationLoggerEx.PrintInstantiations(this);
        ArmatureRegistrationLoggerEx.PrintRegistrations(this);
      });
      Builder.Treat<Lifetime>().AsInstance(lifetime);
    }

    private Builder CreateStandardInjector(Builder[] parentBuilders, ArmatureRegistrationLogger logger, Lifetime lifetime) {
      var builder = new Builder(GetType().Name, new object[] {BuildStage.Cache, BuildStage.Initialize, BuildStage.Create},
        parentBuilders);

      // A constructor marked as an inject point is preferred; otherwise the one with the most
      // parameters is used.
      builder.Add(new IfFirstUnit(new IsConstructor()).UseBuildAction(new TryInOrder()
        .Add(new CheckScopeLifetimeAction(lifetime))
        .Add(new GetConstructorByInjectPoint())
        .Add(new GetConstructorWithMaxParametersCount()),
        BuildStage.Create));

      builder.Add(new IfFirstUnit(new IsParameterInfoArray()).UseBuildAction(
        new BuildMethodArgumentsInDirectOrder(),
        BuildStage.Create));

      // Each argument comes from its inject point, or else by its type, or else from the
      // parameter's default value.
      builder.Add(new IfFirstUnit(new IsParameterInfo()).UseBuildAction(new TryInOrder()
        .Add(new BuildArgumentByParameterInjectPoint())
        .Add(new BuildArgumentByParameterType())
        .Add(new GetParameterDefaultValue()),
        BuildStage.Create));

      return builder;
    }

  }
}
