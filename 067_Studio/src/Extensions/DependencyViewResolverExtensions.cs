/*
 * Maps six view models to their views in the Splat locator, picking the new or legacy view set
 * from the HideLegacyUI feature flag. Each mapping first removes all earlier registrations under
 * the same contract, so calling this again replaces the mappings instead of adding more.
 */
#nullable enable
using System;
using Splat;
using System.Reflection;
using ReactiveUI;
using CodeContractor;
using CodeContractor.FeatureManagement;
using Studio.ViewModels.Master;
using Studio.ViewModels.Master.Projects.Setup;
using Studio.ViewModels.ProjectScreen.Panels;
using Studio.Views.Master;
using Studio.Views.Master.Projects.Setup;
using Studio.Views.ProjectScreen.Panels;

namespace Studio.Extensions
{
    internal static class DependencyViewResolverExtensions
    {
        public static void RegisterViewsBasedOnFeatureFlags()
        {
            // The flag is read once, at the time of the call; later flag changes take effect only
            // if this runs again.
            if (RpaFeatureManager.Default.IsEnabled(Features.HideLegacyUI))
            {
                RegisterViewForViewModel<MasterProjectCreatingViewModel, MasterProjectCreatingViewNew>();
                RegisterViewForViewModel<MasterProjectSelectionViewModel, MasterProjectSelectionViewNew>();
                RegisterViewForViewModel<MasterProjectSetupViewModel, MasterProjectSetupViewNew>();

                RegisterViewForViewModel<ProjectTreeMainContentViewModel, ProjectTreeMainContentViewNew>();
                RegisterViewForViewModel<ProjectTreePropertyContentViewModel, ProjectTreePropertyContentViewNew>();
                RegisterViewForViewModel<ProjectTreeUploadContentViewModel, ProjectTreeUploadContentViewNew>();
            }
            else
            {
                RegisterViewForViewModel<MasterProjectCreatingViewModel, MasterProjectCreatingView>();
                RegisterViewForViewModel<MasterProjectSelectionViewModel, MasterProjectSelectionView>();
                RegisterViewForViewModel<MasterProjectSetupViewModel, MasterProjectSetupView>();

                RegisterViewForViewModel<ProjectTreeMainContentViewModel, ProjectTreeMainContentView>();
                RegisterViewForViewModel<ProjectTreePropertyContentViewModel, ProjectTreePropertyContentView>();
                RegisterViewForViewModel<ProjectTreeUploadContentViewModel, ProjectTreeUploadContentView>();
            }
        }

        private static void RegisterViewForViewModel<TViewModel, TView>()
            where TViewModel : class
            where TView : new()
        {
            var contractAttribute = typeof(TView).GetCustomAttribute<ViewContractAttribute>();
            // Views without a ViewContractAttribute are registered under the empty contract, which
            // is the one used when no contract is given.
            string? contract = contractAttribute != null ? contractAttribute.Contract : string.Empty;
            // Clearing first keeps a single view per view model and contract, so a later resolve
            // cannot return a view from the other set.
            Locator.CurrentMutable.UnregisterAll<IViewFor<TViewModel>>(contract);

            {
                // Views marked SingleInstanceViewAttribute are created once, on first request, and
                // that same instance is returned every time after.
                if (typeof(TView).GetCustomAttribute<SingleInstanceViewAttribute>() != null)
                {
                    Locator.CurrentMutable
                        .RegisterLazySingleton<IViewFor<TViewModel>>(() => (IViewFor<TViewModel>)Activator.CreateInstance(typeof(TView))!, contract);
                }
                else
                {
                    // Other views get a new instance on each resolve, which is why TView must have
                    // a parameterless constructor.
                    Locator.CurrentMutable.Register<IViewFor<TViewModel>, TView>(contract);
                }
            }
        }
    }
}
