using GalaSoft.MvvmLight.Command;
using Evdetec.ED.Main.Models;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.ED.Main.ViewModels.Dialog;

namespace Evdetec.ED.Main.ViewModels.Cryptography
{
}
