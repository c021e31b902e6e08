/*
 * Holds the records table presenters share: a column's name and type as strings, and options
 * carrying a filter string plus a row Ceiling that defaults to int.MaxValue.
 */
using JetBrains.Diagnostics;
using JetBrains.Util;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.Render.TablePresenters;

public record ColumnNameType(string Name, string Type);

public record TablePresenterOptions(
  string Filter,
  int Ceiling = int.MaxValue
) : ITablePresenterOptions;
