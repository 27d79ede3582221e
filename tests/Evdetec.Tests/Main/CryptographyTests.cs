/*
 * Drives the tray program's file commands by passing shell-style arguments ("enc", "decsave",
 * "skey", "encsend") to MainWindow.ParseArgs on the harness's UI thread. Each window the command
 * opens is answered by an action registered beforehand with Visualizer.Answer, so an answer must
 * be set before the call that opens the window. Results are read from the recorded messages, the
 * user settings and the files on disk. The constructor resets the shared program state and gives
 * every test its own folder, and the Encrypt, Decrypt and NewFile helpers all work inside that
 * folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Evdetec.ED.Main;
using Evdetec.ED.Main.Localization.Cryptography;
using Evdetec.ED.Main.Models;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.ViewModels.Cryptography;
using Evdetec.ED.Main.ViewModels.Preferences;
using Evdetec.Tests.DAL;
using Xunit;
using static Evdetec.Tests.Main.MainHarness;

namespace Evdetec.Tests.Main
{
    /// <summary>
    /// Encryption, decryption, sharing and sending of files through the shell commands the tray
    /// program takes, and the hardware-key jobs up to the licence's refusal.
    /// </summary>
    [Collection(ServerCollection.Name)]
    public class CryptographyTests
    {
        /// <summary>
        /// A per-test folder under Home. Its GUID name keeps files from earlier tests out of the
        /// way of the file checks.
        /// </summary>
        private readonly string _folder;

        public CryptographyTests(ServerFixture server)
        {
            // Start must come first: it installs the WPF type names, starts the program once, logs
            // out any earlier session and clears recorded messages and answers.
            Start(server);
            _folder = Directory.CreateDirectory(Path.Combine(Home, Guid.NewGuid().ToString("N"))).FullName;
        }

        [Fact]
        public void Encrypt_Online_WithTheSoftwareKey()
        {
            LogInNewUser();
            // When the finish window opens, this answer ticks DontShowAgain before Ok. The
            // IsShowFinishEncryption check further down depends on that tick.
            Visualizer.Answer<EncryptFinishViewModel>(vm =>
            {
                vm.DontShowAgain = true;
                vm.OkCommand.Execute(null);
            });

            string encrypted = Encrypt("report.txt");

            Assert.True(File.Exists(encrypted));
            // Encrypt sets KeepOriginalFile to false, so the plain file is expected to be gone.
            Assert.False(File.Exists(Path.Combine(_folder, "report.txt")));
            Assert.NotEqual(Content("report.txt"), File.ReadAllBytes(encrypted));
            // Reads the initialization vector from the encrypted file, then asks the service for
            // that file's key, so the key type can be checked.
            var key = ApplicationServicesProvider.Instance.Provider.CryptographyService
                .GetFullKeyForFile(encrypted, DecryptionManager.GetInitVectorFromFile(encrypted));
            Assert.Equal(KeyType.SoftwareKey, key.KeyType);
            Assert.Equal(encrypted, Visualizer.Last<EncryptFinishViewModel>().Settings.EncryptedFileName);
            Assert.False(UserSettings.Current.IsShowFinishEncryption);

            string kept = NewFile("kept.txt");
            UserSettings.Current.KeepOriginalFile = true;
            // LocalFolder is still the test folder from Encrypt, so the copy is expected beside
            // the kept original as "kept_gocrypt.txt".
            Ui.Run(() => MainWindow.ParseArgs(new[] { "enc", kept }));
            Assert.True(File.Exists(kept));
            Assert.True(File.Exists(Path.Combine(_folder, "kept_gocrypt.txt")));
        }

        [Fact]
        public void Decrypt_GivesTheFileBack_OnlyToItsUsers_AndNotAfterTheLimit()
        {
            // The friend is only registered here. The friend logs in only after the owner logs
            // out, to check that a file nobody shared with them is refused.
            string friend = Fixture.RegisterConfirmed();
            LogInNewUser();
            string encrypted = Encrypt("plan.txt");
            // A copy of the same encrypted file whose name carries a past date after "_gocrypt_".
            // The expired-limit error below is expected from that name alone.
            string expired = Path.Combine(_folder, "plan_gocrypt_2020-01-01.txt");
            File.Copy(encrypted, expired);

            // Content is rebuilt from the name, so the decrypted bytes can be compared without
            // keeping the original file.
            Assert.Equal(Content("plan.txt"), Decrypt(encrypted));
            Assert.Contains(CryptographyStrings.TheFileDecrypted, Messages.Infos);

            Ui.Run(() => MainWindow.ParseArgs(new[] { "decsave", expired }));
            Assert.Contains(CryptographyStrings.LimitDecryptionDateExpired, Messages.Errors);

            Ui.Run(() => MainWindow.LogoutCommand.Execute(null));
            LogIn(friend);
            Ui.Run(() => MainWindow.ParseArgs(new[] { "decsave", encrypted }));
            Assert.Contains(CryptographyStrings.ThisFileNotSharedForYou, Messages.Errors);
        }

        [Fact]
        public void ShareKey_LetsTheSecondAccountDecrypt()
        {
            string friend = Fixture.RegisterConfirmed();
            LogInNewUser();
            string encrypted = Encrypt("budget.txt");
            string sharedFolder = Directory.CreateDirectory(Path.Combine(_folder, "shared")).FullName;
            // The answers chain: the share window's AddUserCommand opens AddUserViewModel, which
            // enters the friend's address. ShareCommand then uses the folder chosen in
            // SelectDestinationFolderViewModel.
            Visualizer.Answer<AddUserViewModel>(vm =>
            {
                vm.NewEmails = friend;
                vm.OkCommand.Execute(null);
            });
            Visualizer.Answer<SelectDestinationFolderViewModel>(vm =>
            {
                vm.FolderPath = sharedFolder;
                vm.OkCommand.Execute(null);
            });
            Visualizer.Answer<SharedEncryptedFileViewModel>(vm =>
            {
                vm.AddUserCommand.Execute(null);
                vm.ShareCommand.Execute(null);
            });

            Ui.Run(() => MainWindow.ParseArgs(new[] { "skey", encrypted }));

            Assert.Contains(CryptographyStrings.TheFileHasBeenShared, Messages.Infos);
            // Sharing again into the file's own folder, with the file named in another form, leaves the file in place.
            Visualizer.Answer<SelectDestinationFolderViewModel>(vm =>
            {
                vm.FolderPath = _folder;
                vm.OkCommand.Execute(null);
            });
            Visualizer.Answer<SharedEncryptedFileViewModel>(vm => vm.ShareCommand.Execute(null));
            // The "." segment gives the same path in another form. The assertion after it expects
            // the encrypted file to survive a share into its own folder.
            Ui.Run(() => MainWindow.ParseArgs(new[] { "skey", Path.Combine(_folder, ".", Path.GetFileName(encrypted)) }));
            Assert.True(File.Exists(encrypted));
            Ui.Run(() => MainWindow.LogoutCommand.Execute(null));
            LogIn(friend);
            // The friend can decrypt only the copy placed in the shared folder, which has the same
            // file name.
            Assert.Equal(Content("budget.txt"), Decrypt(Path.Combine(sharedFolder, Path.GetFileName(encrypted))));
        }

        [Fact]
        public void EncryptAndSend_HandsTheFileAndRecipientsToTheMailer()
        {
            string friend = Fixture.RegisterConfirmed();
            LogInNewUser();
            // The recipient is added to UserList before ShareCommand, so the outbox is expected to
            // list the friend.
            Visualizer.Answer<ShareSettingsViewModel>(vm =>
            {
                vm.UserList.Add(friend);
                vm.ShareCommand.Execute(null);
            });

            string file = NewFile("letter.txt");
            Ui.Run(() => MainWindow.ParseArgs(new[] { "encsend", file }));

            string encrypted = Path.Combine(_folder, "letter_gocrypt.txt");
            Assert.True(File.Exists(encrypted));
            // The harness points MAPI_OUTBOX at Home/outbox.txt. The test reads that file to see
            // what was handed to the mailer.
            string outbox = Environment.GetEnvironmentVariable("MAPI_OUTBOX");
            // The outbox may be written after ParseArgs returns, so WaitFor polls for about 30
            // seconds before failing.
            Assert.True(WaitFor(() => File.Exists(outbox) && File.ReadAllText(outbox).Contains(encrypted)), "nothing was mailed");
            Assert.Contains(friend, File.ReadAllText(outbox));
        }

        /// <summary>
        /// Registration and offline encryption run until the refusal: without a dongle, and with a
        /// dongle the server holds no record of and that was never given an expiry (nothing grants one).
        /// </summary>
        [Fact]
        public void HardwareKey_RegistrationAndOfflineEncryption_AreRefusedWithoutALicensedDongle()
        {
            // Begins behind the settings' register button, which a Free account sees disabled.
            LogInNewUser();
            // The answer presses the register button as soon as the settings window opens.
            // EFCRYPT_DONGLE is still unset at this point, so the error expects no inserted
            // dongle.
            Visualizer.Answer<PreferencesViewModel>(vm => vm.RegisterHardwareKeyCommand.Execute(null));
            Ui.Run(() => MainWindow.ShowSettingsCommand.Execute(null));
            Assert.Contains(CryptographyStrings.DongleNotInsertedForRegistrationError, Messages.Errors);

            string dongle = Path.Combine(_folder, "dongle.txt");
            // Writes a dongle description file. Pointing EFCRYPT_DONGLE at it makes the
            // registration go on to the server check.
            File.WriteAllLines(dongle, new[]
            {
                "developer_id=0000ABCD", "product_id=00000001", "serial=0000001A-000000FF",
                "key=00112233445566778899AABBCCDDEEFF", "memory0=0000002A"
            });
            Environment.SetEnvironmentVariable("EFCRYPT_DONGLE", dongle);
            // Registers again in the same settings window, now with the dongle variable set, and
            // expects the server to have no record of the dongle.
            Ui.Run(() => Visualizer.Last<PreferencesViewModel>().RegisterHardwareKeyCommand.Execute(null));
            Assert.Contains(CryptographyStrings.DongleNotAddedToDbError, Messages.Errors);
            Ui.Run(() => Visualizer.Last<PreferencesViewModel>().Close());

            // The user's settings (the default key type) are those of the last login.
            Ui.Run(() => MainWindow.LogoutCommand.Execute(null));
            string file = NewFile("offline.txt");
            // Logged out, with the dongle variable still set: encryption is expected to fail
            // because the dongle was never initialized.
            Ui.Run(() => MainWindow.ParseArgs(new[] { "enc", file }));
            Assert.Contains(CryptographyStrings.DongleNotInitializedError, Messages.Errors);

            Environment.SetEnvironmentVariable("EFCRYPT_DONGLE", null);
            // With the dongle variable cleared, the same command is expected to fall back to
            // needing a login.
            Ui.Run(() => MainWindow.ParseArgs(new[] { "enc", file }));
            Assert.Contains(CryptographyStrings.EncryptNotLogged, Messages.Errors);
            Assert.True(File.Exists(file));
            Assert.Empty(Directory.GetFiles(Home, "offline_gocrypt*"));
        }

        private static byte[] Content(string name)
        {
            // The plaintext depends only on the name. For example, "plan.txt" gives the UTF-8
            // bytes of "Content of plan.txt".
            return System.Text.Encoding.UTF8.GetBytes("Content of " + name);
        }

        /// <summary>
        /// Decrypts through "decsave" into a new folder; returns the decrypted bytes.
        /// </summary>
        private byte[] Decrypt(string encrypted)
        {
            // A new empty folder, so Assert.Single sees only the one decrypted file.
            string target = Directory.CreateDirectory(Path.Combine(_folder, Guid.NewGuid().ToString("N"))).FullName;
            // This answer stays registered after the call. A later "decsave" in the same test
            // reuses it until Start clears answers.
            Visualizer.Answer<DecryptSettingsViewModel>(vm =>
            {
                vm.TargetFolder = target;
                vm.DecryptCommand.Execute(null);
            });
            Ui.Run(() => MainWindow.ParseArgs(new[] { "decsave", encrypted }));
            string[] files = Directory.GetFiles(target);
            Assert.Single(files);
            return File.ReadAllBytes(files[0]);
        }

        /// <summary>
        /// Encrypts a new file through "enc" into the test's folder, as the local folder of the
        /// user's settings; returns the encrypted file's path.
        /// </summary>
        private string Encrypt(string name)
        {
            // These three settings decide where "enc" writes its output and whether it keeps the
            // plain file. The returned path assumes all three.
            UserSettings.Current.LocalFolder = _folder;
            UserSettings.Current.DefaultDestinationFolder = DestinationFolder.LocalDrive;
            UserSettings.Current.KeepOriginalFile = false;
            string file = NewFile(name);
            Ui.Run(() => MainWindow.ParseArgs(new[] { "enc", file }));
            // The returned path is worked out from the name and is not checked here. For example,
            // "budget.txt" gives "<folder>/budget_gocrypt.txt".
            return Path.Combine(_folder, Path.GetFileNameWithoutExtension(name) + "_gocrypt" + Path.GetExtension(name));
        }

        private string NewFile(string name)
        {
            string path = Path.Combine(_folder, name);
            // Overwrites any file of the same name in the test folder.
            File.WriteAllBytes(path, Content(name));
            return path;
        }

        private static bool WaitFor(Func<bool> condition)
        {
            // Checks up to 300 times, 100 ms apart (about 30 seconds), and stops as soon as the
            // condition holds.
            for (int i = 0; i < 300 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            // One last check after the loop, so a condition that turns true during the final sleep
            // still counts.
            return condition();
        }
    }
}
