/*
 * Registers nine model types with an Rd reflection types catalog, so serializers built from that
 * catalog know them by type. RegisterTypes is the only member and keeps no state; each call adds
 * the same fixed list, so it must be called before models carrying these types are serialized.
 */
using System.Collections.Concurrent;
using System.Collections.Immutable;
using DPA.Core;
using DPA.Core.Assembler;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.Session;
using DPA.Core.SolutionComponents;
using DPA.Core.Util;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.Rd.Reflection;
using JetBrains.Util;

namespace JetBrains.DPA.Protocol.Core
{
  public static class DpaProtocolSerializers
  {
    public static void RegisterTypes(ITypesCatalog typesCatalog)
    {
      typesCatalog.AddType(typeof(BuildConfigurationInfo));
      typesCatalog.AddType(typeof(Issue));
      typesCatalog.AddType(typeof(StartedSessionInfo));
      typesCatalog.AddType(typeof(ProcessInfo));
      typesCatalog.AddType(typeof(SessionId));
      typesCatalog.AddType(typeof(FilterState));
      typesCatalog.AddType(typeof(IssueThreshold));
      typesCatalog.AddType(typeof(ProcessingState));
      typesCatalog.AddType(typeof(ExceptionText));
    }
  }
}
