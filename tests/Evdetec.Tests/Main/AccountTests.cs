/*
 * Drives the account jobs of the main window end to end against the shared test server. The jobs
 * are registration with the mailed code, login and logout, a timed-out session, a forgotten
 * password, a password change and saved settings. Dialogs are answered through Visualizer.Answer,
 * which is set up before the command that opens them, and are checked afterwards through
 * Visualizer.Last. Ui.Run carries each command. Messages collects the error and info texts that
 * the tests look for. Fixture.Server.GetMailedText returns the codes and passwords the server
 * mails.
 */
using System.IO;
using System.Linq;
using Evdetec.ED.Main;
using Evdetec.ED.Main.Localization.Login;
using Evdetec.ED.Main.Localization.Register;
using Evdetec.ED.Main.Localization.Tray_Notifications;
using Evdetec.ED.Main.Models;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.ViewModels.Account;
using Evdetec.ED.Main.ViewModels.Preferences;
using Evdetec.Tests.DAL;
using Xunit;
using static Evdetec.Tests.Main.MainHarness;

namespace Evdetec.Tests.Main
{
    /// <summary>
    /// The account jobs of the tray menu, from its commands to the stand-in server and back.
    /// </summary>
    [Collection(ServerCollection.Name)]
    public class AccountTests
    {
        public AccountTests(ServerFixture server)
        {
            // xUnit builds a new instance for each test, so Start runs with the shared fixture
            // before every test.
            Start(server);
        }

        [Fact]
        public void Register_ConfirmWithMailedCode_ThenLogIn()
        {
            string login = ServerFixture.NewLogin();
            Ui.Run(() => MainWindow.RegisterCommand.Execute(null));
            var container = Visualizer.Last<RegisterContainerViewModel>();
            var registration = (RegistrationStepViewModel)container.CurrentViewModel;
            registration.User = login;
            registration.Password = Secure("Pass-1");
            // The two passwords differ, so registration must be refused with PasswordsNotSame.
            registration.ConfirmPassword = Secure("Pass-2");
            Ui.Run(() => registration.RegisterCommand.Execute(null));
            Assert.Contains(RegisterStrings.PasswordsNotSame, Messages.Errors);

            registration.ConfirmPassword = Secure("Pass-1");
            // The passwords now match and a region is chosen, so the second attempt registers and
            // mails a code.
            registration.SelectedRegion = "4";
            Ui.Run(() => registration.RegisterCommand.Execute(null));
            Assert.Contains(RegisterStrings.EmailHasBeenSent, Messages.Infos);

            var validation = Assert.IsType<ValidationStepViewModel>(container.CurrentViewModel);
            // A wrong code raises an error and leaves the same validation step in place.
            validation.Code = "wrong";
            Ui.Run(() => validation.ConfirmCommand.Execute(null));
            Assert.Contains(LoginStrings.InvalidCustomerID, Messages.Errors);
            Assert.Same(validation, container.CurrentViewModel);

            // The server keeps the last text mailed to each login, which at this point is the
            // registration code.
            validation.Code = Fixture.Server.GetMailedText(login);
            Ui.Run(() => validation.ConfirmCommand.Execute(null));
            var finish = Assert.IsType<FinishStepViewModel>(container.CurrentViewModel);

            // The finish step closes the registration and opens the login in the same window slot.
            Visualizer.Answer<LoginViewModel>(vm =>
            {
                vm.User = login;
                // Inside the one login dialog, a wrong password is tried first to check the error,
                // then the right one.
                vm.Password = Secure("wrong");
                vm.LoginCommand.Execute(null);
                Assert.Contains(LoginStrings.InvalidEmailOrPasswordError, Messages.Errors);
                vm.Password = Secure("Pass-1");
                vm.LoginCommand.Execute(null);
            });
            Ui.Run(() => finish.LoginCommand.Execute(null));

            // Once the login succeeds, both the registration window and the login window must be
            // closed.
            Assert.True(container.ChildWindowSetting.IsClosed);
            Assert.True(Visualizer.Last<LoginViewModel>().ChildWindowSetting.IsClosed);
            Assert.True(MainWindow.IsLogined);
            Assert.Equal(login, User.Instance.LoginUser);
            // The server grants only the Free licence, and that licence still enables the software
            // key.
            Assert.Equal(UserLicense.Free, User.Instance.License);
            Assert.True(Permission.Instance.IsSoftwareKeyEnabled);
            // Team encryption is not Free's: the tray's group manager item stays disabled.
            Assert.False(Permission.Instance.TeamEncryptionEnabled);
            // Nor is the hardware key: the settings' button that registers a dongle stays disabled.
            Assert.False(Permission.Instance.IsHardwareKeyEnabled);
            Assert.Contains(TrayNotifications.LoginEnded, Messages.Infos);
        }

        /// <summary>
        /// The user logs out; an expired session ends the same way and tells the user so.
        /// </summary>
        [Fact]
        public void Logout_AndSessionTimeout_EndTheSession()
        {
            var accountService = ApplicationServicesProvider.Instance.Provider.AccountService;
            LogInNewUser();
            Assert.True(MainWindow.IsLogined);

            Ui.Run(() => MainWindow.LogoutCommand.Execute(null));

            Assert.False(MainWindow.IsLogined);
            Assert.Null(User.Instance.LoginUser);
            Assert.False(accountService.IsLoggined());
            Assert.Contains(TrayNotifications.LogoutEnded, Messages.Infos);

            string login = LogInNewUser();
            // Called directly, as a server-side timeout would be. It must end the session as
            // logout does, but posts SessionTimedout instead of LogoutEnded.
            Ui.Run(() => accountService.SessionExpired(login));
            Assert.False(MainWindow.IsLogined);
            Assert.False(accountService.IsLoggined());
            Assert.Contains(TrayNotifications.SessionTimedout, Messages.Infos);
        }

        [Fact]
        public void ForgotPassword_MailsANewPassword_ButNotForAnUnconfirmedAccount()
        {
            string unconfirmed = Fixture.Register();
            string login = Fixture.RegisterConfirmed();
            Visualizer.Answer<ForgotPasswordViewModel>(vm =>
            {
                // The unconfirmed account must be refused with EmailNotValidated; the confirmed
                // one then gets a new password.
                vm.User = unconfirmed;
                vm.SubmitCommand.Execute(null);
                Assert.Contains(LoginStrings.EmailNotValidated, Messages.Errors);
                vm.User = login;
                vm.SubmitCommand.Execute(null);
            });
            // The main login command opens the login dialog, and that dialog opens the
            // forgot-password one. Both answers are registered before the command runs.
            Visualizer.Answer<LoginViewModel>(vm => vm.ForgotPasswordCommand.Execute(null));
            Ui.Run(() => MainWindow.LoginCommand.Execute(null));
            Assert.True(Visualizer.Last<ForgotPasswordViewModel>().ChildWindowSetting.IsClosed);
            Assert.Contains(RegisterStrings.EmailHasBeenSent, Messages.Infos);
            // Closes the login dialog that opened the forgot-password dialog.
            Ui.Run(() => Visualizer.Last<LoginViewModel>().Close());

            // The mailed text is now the new password, because it replaced the registration code
            // stored for this login.
            LogIn(login, Fixture.Server.GetMailedText(login));
            Assert.True(MainWindow.IsLogined);
        }

        [Fact]
        public void ChangePassword_FromTheSettings_NeedsTheCurrentPassword()
        {
            string login = LogInNewUser();
            Visualizer.Answer<ChangePasswordViewModel>(vm =>
            {
                // The current password is ServerFixture.Password. Any other old password must be
                // refused, and the dialog is then submitted again with the right one.
                vm.OldPassword = Secure("not-it");
                vm.NewPassword = Secure("New-Pass-1");
                vm.SubmitCommand.Execute(null);
                Assert.Contains(RegisterStrings.CurrentPasswordisInvalid, Messages.Errors);
                vm.OldPassword = Secure(ServerFixture.Password);
                vm.SubmitCommand.Execute(null);
            });
            Visualizer.Answer<PreferencesViewModel>(vm => vm.ChangePasswordCommand.Execute(null));
            Ui.Run(() => MainWindow.ShowSettingsCommand.Execute(null));

            Assert.True(Visualizer.Last<ChangePasswordViewModel>().ChildWindowSetting.IsClosed);
            Assert.Contains(RegisterStrings.PasswordSuccessfullyChanged, Messages.Infos);
            Ui.Run(() => Visualizer.Last<PreferencesViewModel>().Close());
            // Logging out and back in with New-Pass-1 shows that the server stored the change.
            Ui.Run(() => MainWindow.LogoutCommand.Execute(null));
            LogIn(login, "New-Pass-1");
            Assert.True(MainWindow.IsLogined);
        }

        /// <summary>
        /// The settings are written for the user and trimmed to the Free licence: one shared user
        /// only, no time limit.
        /// </summary>
        [Fact]
        public void Settings_AreSavedAndReadBack_WithinTheLicence()
        {
            string login = LogInNewUser();
            string folder = Directory.CreateDirectory(Path.Combine(Home, "encrypted")).FullName;
            // The folder picker returns this path when BrowseCommand asks for the local drive
            // folder, and LocalFolder must read it back later.
            Visualizer.SelectedFolder = folder;
            Visualizer.Answer<PreferencesViewModel>(vm =>
            {
                vm.BrowseCommand.Execute("LocalDrive");
                vm.KeepOriginalFile = true;
                vm.IsShowFinishEncryption = false;
                vm.DefaultEncryptionKey = KeyType.SoftwareKey;
                vm.TimeShareLimit = new System.DateTime(2031, 1, 2);
                vm.SharedUsers.Add("one@example.com");
                vm.SharedUsers.Add("two@example.com");
                vm.SaveCommand.Execute(null);
                // Two shared users exceed the Free limit, so the save reports an error and the
                // dialog stays open.
                Assert.False(vm.ChildWindowSetting.IsClosed);
                vm.SharedUsers.Remove("two@example.com");
                // With only one user left, the save goes through and closes the dialog.
                vm.SaveCommand.Execute(null);
            });
            Ui.Run(() => MainWindow.ShowSettingsCommand.Execute(null));
            Assert.Contains(Evdetec.ED.Main.Localization.Cryptography.CryptographyStrings.YouCanShareOnlyWithOneUserError, Messages.Errors);
            Assert.True(Visualizer.Last<PreferencesViewModel>().ChildWindowSetting.IsClosed);
            // The settings go to a file named after the login in the user settings folder.
            Assert.True(File.Exists(Path.Combine(MainRegistry.Instance.SettingsUserSettingsFolderPath, login + ".settings")));

            // The value is changed in memory first, so reading true back proves that Load took it
            // from the file.
            UserSettings.Current.KeepOriginalFile = false;
            UserSettings.Current.Load(login);
            // Cleared so that Last returns the dialog opened next, not the one used for saving.
            Visualizer.Clear();
            Ui.Run(() => MainWindow.ShowSettingsCommand.Execute(null));
            var read = Visualizer.Last<PreferencesViewModel>();
            Assert.Equal(folder, read.LocalFolder);
            Assert.True(read.KeepOriginalFile);
            Assert.False(read.IsShowFinishEncryption);
            Assert.Equal(new[] { "one@example.com" }, read.SharedUsers.ToArray());
            // The 2031 time limit set above is not kept under the Free licence.
            Assert.Null(read.TimeShareLimit);
            Ui.Run(read.Close);
        }
    }
}
