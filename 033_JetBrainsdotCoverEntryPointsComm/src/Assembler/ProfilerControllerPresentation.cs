/*
 * Shows the profiler controller window by wrapping the given controller and status in a view model
 * and passing it to the dialog service's ShowWindow. Unlike the configurator's ShowDialog calls,
 * this path returns no result to inspect.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.dotCover.Core.ProfilerLauncher;
using JetBrains.dotCover.Core.Util;
using JetBrains.dotCover.ViewModels.Interface;
using JetBrains.dotCover.ViewModels.Interface.Dialogs;
using JetBrains.dotCover.ViewModels.Interface.ProfilerController;
using JetBrains.dotCover.ViewModels.ProfilerController;

namespace JetBrains.dotCover.EntryPoints.Common.Assembler
{
    [ShellComponent(InstantiationEx.LegacyDefault)]
    public class ProfilerControllerPresentation : IProfilerControllerPresentation
    {
        private readonly IDotCoverDialogService myDialogService;

        public ProfilerControllerPresentation([NotNull] IDotCoverDialogService dialogService)
        {
            // A null dialog service fails at construction with ArgumentNullException.
            myDialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
        }

        public void ShowController(IProfilerController profilerController, IProfilerStatus profilerStatus)
        {
            // Both arguments are asserted non-null before the view model is built.
            profilerController.AssertNotNull(nameof(profilerController));
            profilerStatus.AssertNotNull(nameof(profilerStatus));

            var controllerViewModel = new ProfilerControllerDialogViewModel(profilerController, profilerStatus);
            myDialogService.ShowWindow(controllerViewModel);
        }
    }
}
