// Stands in for the profiler engine's icon set.
using JetBrains.UI.Icons;

namespace JetBrains.Profiler.Resources;

public static class DotProfilerThemedIcons
{
  public sealed class TempStorage { public static readonly IconId Id = new(nameof(TempStorage)); }

  public sealed class ProfileAll { public static readonly IconId Id = new(nameof(ProfileAll)); }

  public sealed class ProfileSampling { public static readonly IconId Id = new(nameof(ProfileSampling)); }

  public sealed class ProfileSamplingNet3 { public static readonly IconId Id = new(nameof(ProfileSamplingNet3)); }

  public sealed class ProfileTracing { public static readonly IconId Id = new(nameof(ProfileTracing)); }

  public sealed class ProfileLineByLine { public static readonly IconId Id = new(nameof(ProfileLineByLine)); }

  public sealed class ProfileTimeline { public static readonly IconId Id = new(nameof(ProfileTimeline)); }

  public sealed class MonoTimeline { public static readonly IconId Id = new(nameof(MonoTimeline)); }

  public sealed class UnityTimeline { public static readonly IconId Id = new(nameof(UnityTimeline)); }

  public sealed class ProfileMemory { public static readonly IconId Id = new(nameof(ProfileMemory)); }
}
