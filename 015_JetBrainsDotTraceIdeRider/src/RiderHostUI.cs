/*
 * Rider implementation of host and launcher UI: yes/no questions are shown as message boxes
 * through the dispatcher, and progress reporting is a no-op.
 */
using JetBrains.Application.Progress;
using JetBrains.Application.Threading;
using JetBrains.Lifetimes;
using JetBrains.Profiler.Launcher;
using JetBrains.Profiler.Profile;
using JetBrains.Util;
using JetBrains.Util.Threading.Tasks;

namespace JetBrains.DotTrace.Ide.Rider
{
    public class RiderHostUI : IHostUI, ILauncherUI
    {
        private readonly IThreading myThreading;

        public RiderHostUI(IThreading threading)
        {
            myThreading = threading;
        }

        public bool ShowYesNo(string id, string message, bool defaultButton)
        {
            // Stays false if the dialog delegate has not run by the time Invoke returns.
            bool res = false;
            myThreading.Dispatcher.Invoke(nameof(RiderHostUI) + "." + nameof(ShowYesNo), () =>
            {
                res = MessageBox.ShowYesNo(message, "", defaultButton: defaultButton);
            });
            return res;
        }

        public IProgressIndicator GetProgressor(Lifetime lifetime)
        {
            // The lifetime is ignored; the returned indicator shows nothing.
            return NullProgressIndicator.Create();
        }

    }
}
