/*
 * Writes a scope's build records to the verbose log. PrintInstantiations prints one numbered line
 * for each built instance type, followed by the comma-joined unit types behind it.
 * PrintRegistrations collects the simple names of all recorded unit types and tags each name from
 * GetAllRegisteredTypes that is missing from them with "*Not Used".
 */
#nullable enable
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using JetBrains.Util;
using JetBrains.Util.Extension;
using JetBrains.Util.Logging;
using BeatyBit.Armature.Core;

namespace DPA.Core.Assembler;

public static class ArmatureRegistrationLoggerEx
{
    private static readonly ILogger ourLogger = Logger.GetLogger(typeof(ArmatureRegistrationLoggerEx));
    private static readonly Regex ourInfoMatcher = new(".*UnitInfoMatcher.(.*):null.", RegexOptions.Compiled);

    private static IEnumerable<string> GetAllRegisteredTypes(StandardScope scope)
    {
        yield break;
    }

    private static void Print(this IBuildStackPattern matcher, string prefix = "")
    {
    }

    public static void PrintInstantiations(this StandardScope scope)
    {
        var no = 0;
        ourLogger.Verbose($"Instantiations in {scope.GetType().Name}");
        ourLogger.Verbose("------------------------------------");
        // Logging runs inside the lock, so PostProcess calls in other builds wait until the whole
        // table is written.
        scope.RegistrationLogger.ForInstantiatedTypesUnderLock(instantiatedTypes =>
        {
            foreach (var it in instantiatedTypes)
            {
                ourLogger.Verbose($"{++no}# {it.Key} ({string.Join(",", it.Value)})");
            }
        });
        ourLogger.Verbose("------------------------------------");
    }

    public static void PrintRegistrations(this StandardScope scope)
    {
        // Matching is by Type.Name only, so two unit types with the same simple name in different
        // namespaces count as one.
        var instantiations = scope.RegistrationLogger.ForInstantiatedTypesUnderLock(instantiatedTypes => instantiatedTypes.Values.SelectMany(t => t).Select(t => t.Name).ToJetHashSet());
        // Lazy: it is evaluated in the loop below against the name set built above, after the lock
        // has already been released.
        var all = GetAllRegisteredTypes(scope).Select(registration => new { registration, wasInstantiated = instantiations.Contains(registration) });
        ourLogger.Verbose($"Instantiations in {scope.GetType().Name}");
        ourLogger.Verbose("------------------------------------");
        foreach (var it in all)
        {
            ourLogger.Verbose($"{it.registration} {(it.wasInstantiated ? "" : "*Not Used")}");
        }

        ourLogger.Verbose("------------------------------------");
    }
}
