using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Models;
using Evdetec.ED.Main.Properties;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.ED.Main.ViewModels.Dialog;

namespace Evdetec.ED.Main.ViewModels.Cryptography
{
    public partial class ShareSettingsViewModel
    {
    }
}
