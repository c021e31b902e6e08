/*
 * Immutable record carrying only a request's TraceIdentifier, with value equality, so two events
 * with the same identifier compare equal.
 */
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.Parts;
using JetBrains.Application.Settings;
using JetBrains.ReSharper.Daemon;
using JetBrains.ReSharper.Psi;
using JetBrains.ReSharper.Psi.Tree;

namespace DPA.Core.DataCollector.Dal.Asp;

public readonly record struct AspBeforeEvent(string TraceIdentifier);
