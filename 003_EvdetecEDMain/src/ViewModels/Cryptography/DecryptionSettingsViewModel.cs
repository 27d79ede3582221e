using GalaSoft.MvvmLight.Command;
using System.Security;
using System.Windows;
using Evdetec.ED.Main.Cryptography;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Models;
using Evdetec.ED.Main.Properties;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.Services.Contracts;  

namespace Evdetec.ED.Main.ViewModels.Cryptography
{
}
