/*
 * Registers the suppress-message attribute type from the codebase filter service as the single
 * attribute that external annotations should watch, exposed through a fixed static array.
 */
using System.Collections.Generic;
using DPA.Core.Processing.Impl.CodebaseFilterService;
using JetBrains.Metadata.Reader.API;
using JetBrains.ReSharper.Psi;
using JetBrains.ReSharper.Psi.Impl.Reflection2.ExternalAnnotations;

namespace DPA.Core.PsiComponents
{
  [PsiSharedComponent]
  public class DpaAttributesWatcher : IExternalAnnotationsAttributeWatcher
  {
    private static readonly IClrTypeName[] ourAttributes =
    {
      CodebaseFilterService.SuppressMessageAttribute
    };

    public IEnumerable<IClrTypeName> AttributeClrNamesToWatch => ourAttributes;
  }
}
