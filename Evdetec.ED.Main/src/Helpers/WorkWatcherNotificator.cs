/*
 * Turns a task's action into a localized information message for the user. The status is fixed
 * when the notificator is built, and ShowMessage uses it to choose between start, end and cancel
 * handling. The message-box service is looked up once, in the constructor, and shared by every
 * later call.
 */
using Evdetec.ED.Main.Localization.Cryptography;
using Evdetec.ED.Main.Localization.Register;
using Evdetec.ED.Main.Localization.Tray_Notifications;
using Evdetec.ED.Main.Services;
using Evdetec.UIShared;

namespace Evdetec.ED.Main.Helpers
{
    public class WorkWatcherNotificator : IWorkWatcherNotificator
    {
        private readonly IMessageBoxService _messageBoxService;
        private readonly WorkStatus _status;

        /// <summary>
        /// One instance covers a single status, so start and end messages each need their own
        /// notificator.
        /// </summary>
        public WorkWatcherNotificator(WorkStatus status)
        {
            _status = status;
            _messageBoxService = ApplicationServicesProvider.Instance.Provider.MessageBoxService;
        }

        /// <summary>
        /// Actions without a case, such as Encrypt and Decrypt, show nothing when they end.
        /// </summary>
        public void ShowEndMessage(WorkAction action)
        {
            switch (action)
            {
                case WorkAction.Login:
                    _messageBoxService.ShowInformation(TrayNotifications.LoginEnded);
                    break;
                case WorkAction.Logout:
                    _messageBoxService.ShowInformation(TrayNotifications.LogoutEnded);
                    break;
                // Register and RestorePassword both end with the same email-sent text.
                case WorkAction.Register:
                    _messageBoxService.ShowInformation(RegisterStrings.EmailHasBeenSent);
                    break;
                case WorkAction.RegisterConfirm:
                    _messageBoxService.ShowInformation(TrayNotifications.RegisterConfirmEnded);
                    break;
                case WorkAction.RestorePassword:
                    _messageBoxService.ShowInformation(RegisterStrings.EmailHasBeenSent);
                    break;
                case WorkAction.SessionTimedout:
                    _messageBoxService.ShowInformation(TrayNotifications.SessionTimedout);
                    break;
                case WorkAction.ShareKey:
                    _messageBoxService.ShowInformation(TrayNotifications.ShareKeyEnded);
                    break;
                case WorkAction.RegisterUsbKey:
                    _messageBoxService.ShowInformation(CryptographyStrings.HWKeyRegistered);
                    break;
                case WorkAction.UpdateUsbKey:
                    _messageBoxService.ShowInformation(CryptographyStrings.HWKeyUpdated);
                    break;
                default:
                    break;
            }
        }

        public void ShowErrorMessage(WorkAction action)
        {
        }

        /// <summary>
        /// The switch runs through InvokeHelper on the main dispatcher, so message boxes are raised
        /// from the main dispatcher's thread. For example, a notificator built with EndWork and
        /// given Login shows the login-ended text.
        /// </summary>
        public void ShowMessage(WorkAction action)
        {
            InvokeHelper.Invoke(DispatcherFactory.Instance.GetMainDispatcher(), () =>
            {
                switch (_status)
                {
                    case WorkStatus.Work:
                        ShowStartMessage(action);
                        break;
                    case WorkStatus.EndWork:
                        ShowEndMessage(action);
                        break;
                    case WorkStatus.CancelWork:
                        ShowErrorMessage(action);
                        break;
                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// Only login, logout, encryption, decryption and the two hardware key actions get a start
        /// message; the other actions show nothing.
        /// </summary>
        public void ShowStartMessage(WorkAction action)
        {
            switch (action)
            {
                case WorkAction.Login:
                    _messageBoxService.ShowInformation(TrayNotifications.LoginStarted);
                    break;
                case WorkAction.Logout:
                    _messageBoxService.ShowInformation(TrayNotifications.LogoutStarted);
                    break;
                case WorkAction.Encrypt:
                    _messageBoxService.ShowInformation(TrayNotifications.EncryptProcessStarted);
                    break;
                case WorkAction.Decrypt:
                    _messageBoxService.ShowInformation(TrayNotifications.DecryptionProcessStarted);
                    break;
                case WorkAction.RegisterUsbKey:
                    _messageBoxService.ShowInformation(CryptographyStrings.RegisteringHWKey);
                    break;
                case WorkAction.UpdateUsbKey:
                    _messageBoxService.ShowInformation(CryptographyStrings.UpdatingHWKey);
                    break;
                default:
                    break;
            }
        }
    }
}
