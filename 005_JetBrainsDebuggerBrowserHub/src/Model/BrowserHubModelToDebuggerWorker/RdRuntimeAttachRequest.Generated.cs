/*
 * Immutable value describing one request to attach to a runtime: browser and page id strings, a
 * runtime id, a generation number and nested environment info. Equality and hashing cover all five
 * fields, so two requests with identical content compare equal whatever their instance. Read and
 * Write carry the fields as plain values in one fixed order and hand the environment info to its
 * own serializers.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Tasks;
using JetBrains.Rd.Util;
using JetBrains.Collections;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Threading;
using JetBrains.Serialization;



namespace JetBrains.Debugger.BrowserHub.Model.BrowserHubModelToDebuggerWorker
{
  /// <summary>
  /// Setters are private and only the constructor assigns them, so the hash code stays stable while
  /// an instance sits in a hashed collection.
  /// </summary>
  public sealed class RdRuntimeAttachRequest : IPrintable, IEquatable<RdRuntimeAttachRequest>
  {
    [NotNull]
    public string BrowserId { get; private set; }
    [NotNull]
    public string PageId { get; private set; }
    public int RuntimeId { get; private set; }
    public int Generation { get; private set; }
    [NotNull]
    public RdAppEnvironmentInfo AppEnvironmentInfo { get; private set; }
    //constructor
    public RdRuntimeAttachRequest([NotNull] string browserId, [NotNull] string pageId, int runtimeId, int generation, [NotNull] RdAppEnvironmentInfo appEnvironmentInfo)
    {
      // Only null is rejected; an empty string passes. Equality and hashing below rely on these
      // checks and call members on the three references without testing them.
      if (browserId == null) throw new ArgumentNullException("browserId");
      if (pageId == null) throw new ArgumentNullException("pageId");
      if (appEnvironmentInfo == null) throw new ArgumentNullException("appEnvironmentInfo");
      BrowserId = browserId;
      PageId = pageId;
      RuntimeId = runtimeId;
      Generation = generation;
      AppEnvironmentInfo = appEnvironmentInfo;
    }
    /// <summary>
    /// Allows positional deconstruction, yielding fields in constructor order, e.g. var (browser,
    /// page, id, gen, env) = request.
    /// </summary>
    public void Deconstruct([NotNull] out string browserId, [NotNull] out string pageId, out int runtimeId, out int generation, [NotNull] out RdAppEnvironmentInfo appEnvironmentInfo)
    {
      browserId = BrowserId;
      pageId = PageId;
      runtimeId = RuntimeId;
      generation = Generation;
      appEnvironmentInfo = AppEnvironmentInfo;
    }
    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      // The class is sealed, so this type check fails only for objects of some other type.
      if (obj.GetType() != GetType()) return false;
      return Equals((RdRuntimeAttachRequest) obj);
    }
    public bool Equals(RdRuntimeAttachRequest other)
    {
      if (ReferenceEquals(null, other)) return false;
      if (ReferenceEquals(this, other)) return true;
      // Strings compare by value through ==. The environment info goes through the static
      // object.Equals, which handles null before deferring to the instance's Equals.
      return BrowserId == other.BrowserId && PageId == other.PageId && RuntimeId == other.RuntimeId && Generation == other.Generation && Equals(AppEnvironmentInfo, other.AppEnvironmentInfo);
    }
    public override int GetHashCode()
    {
      unchecked
      {
        var hash = 0;
        // Each step multiplies by 31 and adds the next field's hash inside unchecked, so overflow
        // wraps instead of throwing. With field hashes 1, 2, 3, 4, 5 the steps give 1, 33, 1026,
        // 31810, 986115.
        hash = hash * 31 + BrowserId.GetHashCode();
        hash = hash * 31 + PageId.GetHashCode();
        hash = hash * 31 + RuntimeId.GetHashCode();
        hash = hash * 31 + Generation.GetHashCode();
        hash = hash * 31 + AppEnvironmentInfo.GetHashCode();
        return hash;
      }
    }
    /// <summary>
    /// Prints the five fields in declaration order; ToString reuses this with a single-line
    /// printer.
    /// </summary>
    public void Print(PrettyPrinter printer)
    {
      printer.Println("RdRuntimeAttachRequest (");
      using (printer.IndentCookie()) 
      {
        printer.Print("browserId = "); BrowserId.PrintEx(printer); printer.Println();
        printer.Print("pageId = "); PageId.PrintEx(printer); printer.Println();
        printer.Print("runtimeId = "); RuntimeId.PrintEx(printer); printer.Println();
        printer.Print("generation = "); Generation.PrintEx(printer); printer.Println();
        printer.Print("appEnvironmentInfo = "); AppEnvironmentInfo.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    public override string ToString()
    {
      var printer = new SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }

    /// <summary>
    /// Reads in the same order Write emits, then builds through the constructor so its null checks
    /// also apply to received data.
    /// </summary>
    public static CtxReadDelegate<RdRuntimeAttachRequest> Read = (ctx, reader) => 
    {
      var browserId = reader.ReadString();
      var pageId = reader.ReadString();
      var runtimeId = reader.ReadInt();
      var generation = reader.ReadInt();
      var appEnvironmentInfo = RdAppEnvironmentInfo.Read(ctx, reader);
      return new RdRuntimeAttachRequest(browserId, pageId, runtimeId, generation, appEnvironmentInfo);
    };
    
    /// <summary>
    /// Writes no id, so each transfer carries the whole value.
    /// </summary>
    public static CtxWriteDelegate<RdRuntimeAttachRequest> Write = (ctx, writer, value) => 
    {
      writer.Write(value.BrowserId); 
      writer.Write(value.PageId); 
      writer.Write(value.RuntimeId); 
      writer.Write(value.Generation); 
      RdAppEnvironmentInfo.Write(ctx, writer, value.AppEnvironmentInfo);
    };
  }
}
