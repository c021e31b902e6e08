/*
 * Fills the model's memory, SQL, ASP and thresholds tab contents the first time the tool window
 * becomes visible. The tool windows arrive as Lazy values, so none of them is created until that
 * moment.
 */
using System;
using DPA.Core.Presentation.Impl;
using JetBrains.Collections.Viewable;
using JetBrains.DPA.Ide.Core.Presentation;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.DPA.Ide.Rider.DpaPresentationScope
{
   public class RiderToolWindowContentActivator
   {
      private static readonly ILogger ourLogger = Logger.GetLogger<RiderToolWindowContentActivator>();

        public RiderToolWindowContentActivator(DpaModel model, Lazy<AllocationIssuesToolWindow> allocationIssuesToolWindow, Lazy<SqlIssuesToolWindow> sqlIssuesToolWindow,
#pragma warning disable 618
         Lazy<AspIssuesToolWindow> aspIssuesToolWindow, Lazy<ThresholdsToolWindow> thresholdsToolWindow,
            Lifetime lifetime)
#pragma warning restore 618
        {
            // AdviseUntil keeps the handler until it returns true. Returning isVisible keeps the
            // subscription through false values, so the first true fills the tabs once and then
            // unsubscribes.
            model.IsToolWindowVisible.AdviseUntil(lifetime, isVisible =>
            {
                ourLogger.Verbose($"IsToolWindowVisible: {isVisible}");
                if (isVisible)
                {
                    // Reading Value creates each tool window on first access, which is why the
                    // tabs are filled only here.
                    model.MemoryTab.Value = allocationIssuesToolWindow.Value.Content;
                    model.SqlTab.Value = sqlIssuesToolWindow.Value.Content;
                    model.AspTab.Value = aspIssuesToolWindow.Value.Content;
                    model.ThresholdsTab.Value = thresholdsToolWindow.Value.Content;
                }

                return isVisible;
            });
        }
   }
}
