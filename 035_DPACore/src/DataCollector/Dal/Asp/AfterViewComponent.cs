/*
 * Immutable record pairing a request's TraceIdentifier with the module Mvid and metadata token;
 * two instances are equal only when all three values match.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.Parts;
using JetBrains.Application.Settings;
using JetBrains.ReSharper.Daemon;
using JetBrains.ReSharper.Psi;
using JetBrains.ReSharper.Psi.Tree;
using JetBrains.Metadata.Access;

namespace DPA.Core.DataCollector.Dal.Asp;

public readonly record struct AfterViewComponent(string TraceIdentifier, Guid Mvid, MetadataToken Token);
