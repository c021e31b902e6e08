/*
 * Translates the collector mode chosen on the Rider frontend into the collector kind used by the
 * DPA data collector. The mode is read fresh from the DPA model each time Mode is read, so a later
 * frontend change shows up on the next read.
 */
using System;
using DPA.Core.DataCollector;
using JetBrains.Annotations;
using JetBrains.Rider.Model;

namespace JetBrains.DPA.Ide.Rider
{
    [UsedImplicitly]
    public class RiderCollectorControllerMode : ICollectorControllerMode
    {
        private DpaModel myDpaModel;

        public RiderCollectorControllerMode(DpaModel dpaModel)
          => myDpaModel = dpaModel;

        private global::JetBrains.Rider.Model.CollectorControllerMode GetCollectorControllerMode()
          => myDpaModel.CollectorMode.Value;

        public global::DPA.Core.DataCollector.CollectorControllerMode Mode
        {
            get
            {
                // auto becomes EventPipe and local becomes ETW. Any other model value throws
                // ArgumentOutOfRangeException, so a new frontend mode needs a case added here.
                switch (GetCollectorControllerMode())
                {
                    case global::JetBrains.Rider.Model.CollectorControllerMode.auto:
                        return global::DPA.Core.DataCollector.CollectorControllerMode.EventPipe;

                    case global::JetBrains.Rider.Model.CollectorControllerMode.local:
                        return global::DPA.Core.DataCollector.CollectorControllerMode.ETW;

                    default:
                        throw new ArgumentOutOfRangeException(nameof(myDpaModel.CollectorMode.Value), myDpaModel.CollectorMode.Value, null);
                }
            }
        }
    }
}
