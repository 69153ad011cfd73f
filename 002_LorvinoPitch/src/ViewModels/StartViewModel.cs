/*
 * Conductor over the start pages that maps only LoginPage, to the injected login view model, and
 * shows that page on construction. Pricing navigation and Dispose forward to the same login view
 * model.
 */
using System.Collections.Generic;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Pitch.ViewModels
{
    public class StartViewModel : ConductorOneActivateBase<StartPages>, IStartViewModel
    {
        private readonly ILoginViewModel loginViewModel;

        private readonly Dictionary<StartPages, IConductorItemViewModel> viewModels;

        public StartViewModel(ILoginViewModel loginViewModel)
        {
            this.loginViewModel = loginViewModel;
            // The map is assigned before ShowViewModel runs, so any lookup through GetViewModels
            // during that call finds the login page.
            this.viewModels = new Dictionary<StartPages, IConductorItemViewModel> { { StartPages.LoginPage, loginViewModel } };
            ShowViewModel(StartPages.LoginPage);
        }

        public void Dispose()
        {
            loginViewModel.Dispose();
        }

        public void NavigateToPricingPage()
        {
            loginViewModel.NavigateToPricingPage();
        }

        /// <summary>
        /// Returns the same dictionary instance on every call.
        /// </summary>
        protected override IDictionary<StartPages, IConductorItemViewModel> GetViewModels()
        {
            return this.viewModels;
        }
    }
}
