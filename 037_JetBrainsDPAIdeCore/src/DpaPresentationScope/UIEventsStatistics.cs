/*
 * Empty class. UsedImplicitly tells code analysis not to report it as unused.
 */
using DPA.Core.Presentation.Impl;
using DPA.Core.Session;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;

namespace JetBrains.DPA.Ide.Core.DpaPresentationScope
{
  [UsedImplicitly]
  public class UIEventsStatistics
  {

  }
}
