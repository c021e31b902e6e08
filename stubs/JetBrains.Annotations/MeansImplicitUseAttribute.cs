// Stands in for the code-annotation attribute MeansImplicitUseAttribute of the host's annotations library.
using System;

namespace JetBrains.Annotations
{
  [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
  public sealed class MeansImplicitUseAttribute : Attribute
  {
    public MeansImplicitUseAttribute() { }
    public MeansImplicitUseAttribute(ImplicitUseKindFlags useKindFlags) { UseKindFlags = useKindFlags; }

    public ImplicitUseKindFlags UseKindFlags { get; }
  }
}
