/*
 * Entry points that open each dialog of the application. Most return nothing. The add-group,
 * add-user and delete-item dialogs return string lists, and a few return their view model so the
 * caller can read what the user entered.
 */
using System.Collections.Generic;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Models;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.ED.Main.ViewModels.Cryptography;
using Evdetec.ED.Main.ViewModels.Dialog;
using Evdetec.ED.Main.Views;

namespace Evdetec.ED.Main.Services.Contracts
{
    public interface IViewModelService
    {
        IEnumerable<string> ShowAddGroup(IEnumerable<string> existGroups);

        IEnumerable<string> ShowAddUser(IEnumerable<string> existUsers);

        void ShowAdvertisement();

        void ShowChangePassword();

        CredentialsViewModel ShowCredentials(HardwareSignatureHandler signatureHandler);

        void ShowDecryptionSettings(string inputFilePath);

        IEnumerable<string> ShowDeleteItemDialog(IEnumerable<string> items);

        void ShowEncryptionFinish(EncryptionSettings settings);

        void ShowForgotPassword();

        void ShowGroupManager(string groupName = "");

        void ShowLogin();

        void ShowRegister();

        /// <summary>
        /// The returned view model exposes GetSelectedFolder, and its IsNeedCancelAction stays true
        /// unless OK accepted a folder.
        /// </summary>
        SelectDestinationFolderViewModel ShowSelectDestinationFolder();

        void ShowSettings();

        void ShowShareKey(string inputFilePath);

        ShareSettingsViewModel ShowShareSettings();
    }
}
