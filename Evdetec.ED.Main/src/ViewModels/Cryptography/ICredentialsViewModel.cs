/*
 * Contract for a login form's view model: a user name, a password held as a SecureString, a login
 * command, and a link to its view, which points back through ICredentialsView.ViewModel.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using JetBrains.Annotations;
using System.Windows;
using System.Security;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Models;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.ED.Main.Views;
using Evdetec.ED.Main.Views.Cryptography;
using Evdetec.ED.Main.ViewModels.Dialog;
using Evdetec.ED.Main.Cryptography;


namespace Evdetec.ED.Main.ViewModels.Cryptography
{
    public interface ICredentialsViewModel
    {
        RelayCommand LoginCommand { get; }

        SecureString Password { get; set; }

        string User { get; set; }

        ICredentialsView View { get; set; }
    }
}
