/*
 * Exposes the model's IsToolWindowVisible property as a read-only view through
 * IDpaToolWindowVisible. The reference is taken once at construction, so callers observe the live
 * model property.
 */
using JetBrains.Collections.Viewable;
using JetBrains.DPA.Ide.Core.DpaSolutionScope;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;

namespace JetBrains.DPA.Ide.Rider.DpaSolutionScope
{
   public class DpaToolWindowVisible : IDpaToolWindowVisible
   {
      public DpaToolWindowVisible(DpaModel dpaModel)
      {
         IsToolWindowVisible = dpaModel.IsToolWindowVisible;
      }

      public IReadonlyProperty<bool> IsToolWindowVisible { get; }
   }
}
