/*
 * Immutable record pairing a TraceIdentifier with a method's module Mvid and metadata token.
 */
using JetBrains.Util;
using JetBrains.Util.Logging;
using System;
using System.Runtime.InteropServices;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Access;

namespace DPA.Core.DataCollector.Dal.Asp;

public readonly record struct AfterHandlerMethod(
  string TraceIdentifier,
  Guid Mvid,
  MetadataToken Token);
