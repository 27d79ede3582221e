/*
 * Creates one instance of each application service when the provider is built and exposes each
 * through a property. Only the message box and UI visualizer services have setters and can be
 * replaced afterwards. The others stay fixed for the provider's lifetime.
 */
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.ED.Main.Services.Impemantation;
using Evdetec.UIShared;

namespace Evdetec.ED.Main.Services {
   public class ServiceProvider : IServiceProvider {
      private readonly IAccountService _accountService = new AccountService();
      private readonly ICryptographyService _cryptographyService = new CryptographyService();
      private readonly IMiscellaneous _miscellaneous = new Miscellaneous();
      private readonly IShareService _shareService = new ShareService();
      private readonly IViewModelService _viewModelService = new ViewModelService();
      /// <summary>
      /// Not readonly, so a different implementation can be assigned. View models that copied the
      /// service in their constructors, such as the account view models, keep the earlier instance.
      /// </summary>
      private IMessageBoxService _messageBoxService = new WPFMessageBoxService();
      private IUIVisualizerService _visualizerService = new WPFUIVisualizerService();

      public IAccountService AccountService => _accountService;

      public ICryptographyService CryptographyService => _cryptographyService;

      public IMessageBoxService MessageBoxService {
         get { return _messageBoxService; }
         set { _messageBoxService = value; }
      }

      public IMiscellaneous Miscellaneous => _miscellaneous;

      public IShareService ShareService => _shareService;

      public IViewModelService ViewModelService => _viewModelService;

      public IUIVisualizerService VisualizerService {
         get { return _visualizerService; }
         set { _visualizerService = value; }
      }
   }
}
