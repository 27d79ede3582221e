/*
 * Holds the signed-in user's details in one process-wide, lazily created instance, and turns
 * license levels into display names.
 */
using System;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Localization.Login;
using Evdetec.ED.Main.Localization.Register;
using Evdetec.ED.Main.Models;
using Evdetec.ED.Main.ViewModels;
using Evdetec.Utils.Logger;
using Evdetec.DAL.Exceptions;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.Services.Contracts;

namespace Evdetec.ED.Main {
   public class User {
      /// <summary>
      /// Lazy&lt;T&gt; initializes thread-safely by default, so concurrent first accesses still
      /// share a single User.
      /// </summary>
      private static readonly Lazy<User> _lazy = new Lazy<User>(() => new User());

      public static User Instance => _lazy.Value;

      public string GoCryptVersion { get; set; }

      public UserLicense License { get; set; }

      public string LicensedTo { get; set; }

      public string LoginUser { get; set; }

      public string UserId { get; set; }
   }

   public static class UserLicenseExtensions {
      /// <summary>
      /// Free is displayed as Basic. Values without a case fall back to the enum member's name.
      /// </summary>
      public static string ToLocalizedString(this UserLicense license){
         switch (license) {
            case UserLicense.Free:
               return "Basic";
            case UserLicense.Pro:
               return "Pro";
            case UserLicense.Enterprise:
               return "Enterprise";
            default:
               return license.ToString();
         }
      }
   }
}
