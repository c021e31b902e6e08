/*
 * Immutable record linking a request's TraceIdentifier to a method, identified by its module's
 * Mvid and its metadata token; record-struct equality compares all three values.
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

public readonly record struct AfterControllerActionMethod(
  string TraceIdentifier,
  Guid Mvid,
  MetadataToken Token);
