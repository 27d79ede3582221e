/*
 * Bundles the application's services, which view models reach through
 * ApplicationServicesProvider.Instance.Provider. Only the message box and visualizer services can
 * be replaced after construction.
 */
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.UIShared;

namespace Evdetec.ED.Main.Services
{
    public interface IServiceProvider
    {
        IAccountService AccountService { get; }

        ICryptographyService CryptographyService { get; }

        IMessageBoxService MessageBoxService { get; set; }

        IMiscellaneous Miscellaneous { get; }

        IShareService ShareService { get; }

        IViewModelService ViewModelService { get; }

        IUIVisualizerService VisualizerService { get; set; }
    }
}
