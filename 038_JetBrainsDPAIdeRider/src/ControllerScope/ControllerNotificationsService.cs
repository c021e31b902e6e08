/*
 * Shows a one-time notification when a profiling session is aborted because the system is out of
 * resources. At construction it reads an application-wide setting, and only if that setting is on
 * does it subscribe to session-abort notifications for the lifetime. When an abort arrives with
 * the matching error code, it shows the notice and stores false in the setting.
 */
using DPA.Core.DataCollector;
using DPA.Core.Settings;
using JetBrains.Annotations;
using JetBrains.Application.Settings;
using JetBrains.DPA.Ide.Core.FrontendControllerScope;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;

namespace JetBrains.DPA.Ide.Rider.ControllerScope
{
   [UsedImplicitly]
   public class ControllerNotificationsService
   {
      /// <summary>
      /// The abort error code is cast to int and compared with this value; any other code is
      /// ignored.
      /// </summary>
      private const int NoSystemResourcesErrorCode = 1450;

      public ControllerNotificationsService(ISettingsStore settingsStore, IPresentationCollectorHost presentationCollectorHost,
         DpaProtocolSolution solution, INotificationsPublisher notificationsPublisher, Lifetime lifetime)
      {
         var settingsLive = settingsStore.BindToContextLive(lifetime, ContextRange.ApplicationWide);

         if (settingsLive.GetValue(DpaSettings.IsInsufficientResourceEtwNotificationEnabledExpr))
         {
            solution.SessionAbortedNotification.Advise(lifetime, errorCode =>
            {
               if ((int)errorCode == NoSystemResourcesErrorCode)
               {
                  notificationsPublisher.ShowInsufficientResourceEtwNotification();
                  // The running subscription does not re-read the setting. Storing false only
                  // makes the check above skip subscribing the next time this service is
                  // constructed.
                  settingsLive.SetValue(DpaSettings.IsInsufficientResourceEtwNotificationEnabledExpr, false);
               }
            });
         }
      }
   }
}
