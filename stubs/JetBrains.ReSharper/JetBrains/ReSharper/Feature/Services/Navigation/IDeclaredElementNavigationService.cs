// Stands in for the IDE's service that opens a declared element in the editor, letting the user pick among several.
using System.Collections.Generic;
using JetBrains.Application.UI.PopupLayout;
using JetBrains.ReSharper.Psi;

namespace JetBrains.ReSharper.Feature.Services.Navigation;

public interface IDeclaredElementNavigationService
{
  void ExecuteCandidates(IEnumerable<IDeclaredElement> candidates, PopupWindowContextSource windowContext, bool transferFocus);
}
