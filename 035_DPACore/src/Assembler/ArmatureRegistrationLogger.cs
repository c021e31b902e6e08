/*
 * Tracks which objects the container builds: for each runtime type of a built instance, it keeps
 * the set of unit types whose build produced it. GetSequenceMatcher hands out a pattern that
 * attaches the private CreatedClassLogger as a build action for units whose Kind is a Type and
 * whose Tag is not a ServiceTag. That action's PostProcess fills a dictionary. Readers reach the
 * dictionary only through ForInstantiatedTypesUnderLock, which takes the same lock as PostProcess.
 */
using System;
using System.Collections.Generic;
using JetBrains.Util;
using BeatyBit.Armature.Core;
using BeatyBit.Armature.Sdk;

namespace DPA.Core.Assembler;

public class ArmatureRegistrationLogger
{
    /// <summary>
    /// The callback runs while the lock is held, so builds finishing on other threads wait until it
    /// returns; the dictionary reference should not be kept after that.
    /// </summary>
    public void ForInstantiatedTypesUnderLock(Action<Dictionary<Type, HashSet<Type>>> action)
    {
        myLogger.ForInstantiatedTypesUnderLock(action);
    }

    public T ForInstantiatedTypesUnderLock<T>(Func<Dictionary<Type, HashSet<Type>>, T> func)
    {
        return myLogger.ForInstantiatedTypesUnderLock(func);
    }

    public IBuildStackPattern GetSequenceMatcher(object buildStage)
    {
        return new IfFirstUnit(TypeMatcher.Instance).UseBuildAction(myLogger, buildStage);
    }

    private readonly CreatedClassLogger myLogger = new();

    private class CreatedClassLogger : IBuildAction
    {
        public void Process(IBuildSession buildSession)
        {
        }

        public void ForInstantiatedTypesUnderLock(Action<Dictionary<Type, HashSet<Type>>> action)
        {
            lock (myUsedTypes)
            {
                action(myUsedTypes);
            }
        }

        public T ForInstantiatedTypesUnderLock<T>(Func<Dictionary<Type, HashSet<Type>>, T> func)
        {
            lock (myUsedTypes)
            {
                return func(myUsedTypes);
            }
        }

        public void PostProcess(IBuildSession buildSession)
        {
            var buildResult = buildSession.BuildResult;
            if (!buildResult.HasValue)
                return;

            // Keyed by the runtime type, so an interface unit resolved to a concrete class is
            // recorded under that class.
            var instanceType = ((object)buildResult.Value).GetType();
            var unitType = buildSession.Stack.TargetUnit.GetUnitTypeSafe();
            lock (myUsedTypes)
            {
                if (!myUsedTypes.TryGetValue(instanceType, out var unitTypes))
                {
                    myUsedTypes.Add(instanceType, new HashSet<Type> { unitType });
                    return;
                }

                unitTypes.Add(unitType);
            }
        }

        private readonly Dictionary<Type, HashSet<Type>> myUsedTypes = new();
    }

    private record TypeMatcher : IUnitPattern
    {
        private TypeMatcher()
        {
        }

        public bool Matches(UnitId unitInfo)
        {
            return unitInfo.Kind is Type && unitInfo.Tag is not ServiceTag;
        }

        public static readonly IUnitPattern Instance = new TypeMatcher();
    }
}
