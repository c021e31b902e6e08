// Stands in for the DevTools protocol's Target domain: the browser's targets (pages), sessions attached to them, and their events.
using System.Collections.Generic;
using ChromeProtocol.Core;

namespace ChromeProtocol.Domains
{
  public static class Target
  {
    public static ICommand<GetTargetsRequestResult> GetTargets(object? filter) => new Command<GetTargetsRequestResult>("Target.getTargets", new { filter });

    public static ICommand<AttachToTargetRequestResult> AttachToTarget(TargetIDType targetId, bool? flatten = null) =>
      new Command<AttachToTargetRequestResult>("Target.attachToTarget", new { targetId, flatten });

    public static ICommand<object> SetDiscoverTargets(bool discover) => new Command<object>("Target.setDiscoverTargets", new { discover });

    public sealed class TargetIDType : WrappedString
    {
      public TargetIDType(string value) : base(value) { }
    }

    public sealed class SessionIDType : WrappedString
    {
      public SessionIDType(string value) : base(value) { }
    }

    /// <summary>
    /// The protocol's TargetInfo carries more fields, such as attached and openerId, which this
    /// stub lacks, so Newtonsoft skips them when reading.
    /// </summary>
    public sealed class TargetInfoType
    {
      public TargetIDType TargetId { get; set; } = null!;
      public string Type { get; set; } = "";
      public string Title { get; set; } = "";
      public string Url { get; set; } = "";
    }

    public sealed class GetTargetsRequestResult
    {
      public List<TargetInfoType> TargetInfos { get; set; } = new();
    }

    public sealed class AttachToTargetRequestResult
    {
      public SessionIDType SessionId { get; set; } = null!;
    }

    public sealed class TargetCreated
    {
      public TargetInfoType TargetInfo { get; set; } = null!;
    }

    public sealed class TargetDestroyed
    {
      public TargetIDType TargetId { get; set; } = null!;
    }

    public sealed class TargetCrashed
    {
      public TargetIDType TargetId { get; set; } = null!;
      public string Status { get; set; } = "";

      public override string ToString() => $"{TargetId} {Status}";
    }
  }
}
