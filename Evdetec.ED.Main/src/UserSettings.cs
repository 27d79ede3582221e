/*
 * Keeps the user's preferences as string key-value pairs in one process-wide instance and persists
 * them to a per-user file in the settings folder named by MainRegistry. Typed properties convert
 * through the private indexer and fall back to defaults when a key is absent or cannot be parsed.
 * Load fills the dictionary from the file, or from the application Settings defaults when no file
 * exists. Save writes each pair as a tab-separated line with a quoted value. Validate does nothing
 * unless the account service reports a login; otherwise it narrows the stored choices to what
 * Permission allows and saves.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Models;
using Evdetec.ED.Main.Properties;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.CustomControls.Converters;


namespace Evdetec.ED.Main {
   public class UserSettings {
      private readonly IAccountService _accountService;
      private readonly IPermission _permission;
      /// <summary>
      /// The only backing store for every property. Values stay as strings until a property reads
      /// them.
      /// </summary>
      private readonly Dictionary<string, string> _values = new Dictionary<string, string>();
      private static readonly Lazy<UserSettings> _lazy = new Lazy<UserSettings>(() => new UserSettings());

      /// <summary>
      /// Private, so all access goes through Current. The account service and the permission
      /// singleton are captured once, on the first access of Current.
      /// </summary>
      private UserSettings() {
         _accountService = ApplicationServicesProvider.Instance.Provider.AccountService;
         _permission = Models.Permission.Instance;
      }
      
      public static UserSettings Current => _lazy.Value;

      /// <summary>
      /// A missing key and an unparsable value both read as LocalDrive; for example, a stored "Foo"
      /// fails Enum.TryParse. Enum.TryParse also accepts numeric text, so an undefined number
      /// parses without the fallback.
      /// </summary>
      public DestinationFolder DefaultDestinationFolder {
         get {
            string value;
            if (_values.TryGetValue(nameof(DefaultDestinationFolder), out value)) {

               DestinationFolder folder;
               return Enum.TryParse(value, out folder) ? folder : DestinationFolder.LocalDrive;
            }
            return DestinationFolder.LocalDrive;
         }
         set { this[nameof(DefaultDestinationFolder)] = value.ToString(); }
      }

      /// <summary>
      /// Unlike the other enum settings, a missing key reads as KeyType.None, while an unparsable
      /// value reads as SoftwareKey.
      /// </summary>
      public KeyType DefaultEncryptionKey {
         get {
            string value;
            if (_values.TryGetValue(nameof(DefaultEncryptionKey), out value)) {

               KeyType keyType;
               return Enum.TryParse(value, out keyType) ? keyType : KeyType.SoftwareKey;
            }
            return KeyType.None;
         }
         set { this[nameof(DefaultEncryptionKey)] = value.ToString(); }
      }

      public SharedTarget DefaultSharedTarget {
         get {
            string value;
            if (_values.TryGetValue(nameof(DefaultSharedTarget), out value)) {

               SharedTarget target;
               return Enum.TryParse(value, out target) ? target : SharedTarget.User;
            }
            return SharedTarget.User;
         }
         set { this[nameof(DefaultSharedTarget)] = value.ToString(); }
      }

      /// <summary>
      /// String settings read as null when the key was never set.
      /// </summary>
      public string DeveloperId {
         get { return this[nameof(DeveloperId)]; }
         set { this[nameof(DeveloperId)] = value; }
      }

      public string DropboxFolder {
         get { return this[nameof(DropboxFolder)]; }
         set { this[nameof(DropboxFolder)] = value; }
      }

      public string GDriveFolder {
         get { return this[nameof(GDriveFolder)]; }
         set { this[nameof(GDriveFolder)] = value; }
      }

      /// <summary>
      /// Reads as true when unset. A stored text other than true or false, in any letter case,
      /// makes bool.Parse throw FormatException.
      /// </summary>
      public bool IsShowFinishEncryption {
         get {
            string value;
            return !_values.TryGetValue(nameof(IsShowFinishEncryption), out value) || bool.Parse(value);
         }
         set { this[nameof(IsShowFinishEncryption)] = value.ToString(); }
      }

      /// <summary>
      /// Reads as false when unset. bool.Parse accepts the True/False text that the setter writes.
      /// </summary>
      public bool KeepOriginalFile {
         get {
            string value;
            return _values.TryGetValue(nameof(KeepOriginalFile), out value) && bool.Parse(value);
         }
         set { this[nameof(KeepOriginalFile)] = value.ToString(); }
      }

      public string LocalFolder {
         get { return this[nameof(LocalFolder)]; }
         set { this[nameof(LocalFolder)] = value; }
      }

      public IPermission Permission => _permission;

      public string Serial {
         get { return this[nameof(Serial)]; }
         set { this[nameof(Serial)] = value; }
      }

      public string SharedGroups {
         get { return this[nameof(SharedGroups)]; }
         set { this[nameof(SharedGroups)] = value; }
      }

      public string SharedUsers {
         get { return this[nameof(SharedUsers)]; }
         set { this[nameof(SharedUsers)] = value; }
      }

      /// <summary>
      /// Parses with the invariant culture, the same format the setter writes. An absent key passes
      /// null to DateTime.Parse, which throws ArgumentNullException.
      /// </summary>
      public DateTime TimeShareLimit {
         get { return DateTime.Parse(this[nameof(TimeShareLimit)], CultureInfo.InvariantCulture); }
         set {
            if (value == default(DateTime)) {
               this[nameof(TimeShareLimit)] = string.Empty;
            }
            this[nameof(TimeShareLimit)] = value.ToString(CultureInfo.InvariantCulture);
         }
      }

      /// <summary>
      /// A missing key reads as null instead of throwing. The setter replaces an existing entry, so
      /// each key appears once. A null value is kept, and Save writes it as "" so that it loads
      /// back as an empty string.
      /// </summary>
      private string this[string key] {
         get {
            if (!_values.ContainsKey(key)) {
               return null;
            }
            return _values[key];
         }
         set {
            if (_values.ContainsKey(key)) {
               _values.Remove(key);
            }
            _values.Add(key, value);
         }
      }

      /// <summary>
      /// Builds the same folder and file name that Save uses for this name and removes that file;
      /// does nothing when it is absent.
      /// </summary>
      public static void DeleteSettingsIfExist(string email) {
         var path = MainRegistry.Instance.SettingsUserSettingsFolderPath;
         var fileName = $"{email}.settings";
         var filePath = Path.Combine(path, fileName);
         if (File.Exists(filePath)) {
            File.Delete(filePath);
         }
      }

      /// <summary>
      /// Reads into the existing dictionary without clearing it, so keys missing from the file keep
      /// their current in-memory values.
      /// </summary>
      public void Load(string userName) {
         var path = CreateDirectory();

         var fileName = $"{userName}.settings";
         var filePath = Path.Combine(path, fileName);

         // When no file exists, the Settings defaults go into the dictionary instead; nothing is
         // written to disk here.
         if (!File.Exists(filePath)) {
            LoadDefault();
            return;
         }

         using (StreamReader sr = new StreamReader(filePath)) {
            // The do-while reads at least once, so an empty file yields a null line, which the
            // emptiness check skips.
            do {
               string line = sr.ReadLine();
               if (!string.IsNullOrEmpty(line)) {
                  // A line is a key, a tab and a quoted value. Only the first two tab-separated
                  // parts are used, and a line without a tab throws IndexOutOfRangeException.
                  var keyValue = line.Split('\t');
                  // For Serial, a tab, then "ABC", the value part is "ABC" with its quotes, 5
                  // characters long, and Substring(1, 5 - 2) yields ABC. A value shorter than 2
                  // characters makes Substring throw.
                  this[keyValue[0]] = keyValue[1].Substring(1, keyValue[1].Length - 2); //Remove ""
               }
            } while (!sr.EndOfStream);
         }
      }

      /// <summary>
      /// Saves under the logged-in user's name and throws ArgumentNullException when that name is
      /// empty. Validate reaches this overload too.
      /// </summary>
      public void Save() {
         if (string.IsNullOrEmpty(User.Instance.LoginUser)) {
            throw new ArgumentNullException();
         }

         Save(User.Instance.LoginUser);
      }

      /// <summary>
      /// Rewrites the whole file from every in-memory pair, one line each, in the format Load
      /// parses.
      /// </summary>
      public void Save(string userName) {
         var path = CreateDirectory();

         var fileName = $"{userName}.settings";
         var filePath = Path.Combine(path, fileName);

         if (File.Exists(filePath)) {
            File.Delete(filePath);
         }

         StreamWriter sw = new StreamWriter(filePath);
         foreach (var pair in _values) {
            sw.WriteLine("{0}\t\"{1}\"", pair.Key, pair.Value);
         }
         sw.Flush();
         sw.Close();
      }

      /// <summary>
      /// When encryption is not permitted, ValidateCanEncrypt blanks the destinations and Validate
      /// returns without saving. Otherwise each check narrows its own settings, and the result is
      /// saved once at the end.
      /// </summary>
      public void Validate() {
         if (!_accountService.IsLoggined()) {
            return;
         }

         if (ValidateCanEncrypt()) {
            return;
         }

         ValidateKeepOriginalFile();
         ValidateDestinationFolder();
         ValidateKeyType();
         ValidateSharing();
         Save();
      }

      /// <summary>
      /// Creates the settings folder on demand so that Load and Save can open files in it.
      /// </summary>
      private static string CreateDirectory() {
         var path = MainRegistry.Instance.SettingsUserSettingsFolderPath;

         if (!Directory.Exists(path)) {
            Directory.CreateDirectory(path);
         }
         return path;
      }

      /// <summary>
      /// Returns the first enabled key type in the order software, software plus hardware,
      /// hardware. For example, with only hardware keys enabled the result is HardwareKey; with
      /// none enabled it is NotAvailable.
      /// </summary>
      private KeyType GetAllowedKeyType() {
         if (Permission.IsSoftwareKeyEnabled) {
            return KeyType.SoftwareKey;
         }
         if (Permission.IsSWPlusHWEnabled) {
            return KeyType.Both;
         }
         if (Permission.IsHardwareKeyEnabled) {
            return KeyType.HardwareKey;
         }
         return KeyType.NotAvailable;
      }

      /// <summary>
      /// Goes through the typed setters, so every default is stored as a string. The enum-valued
      /// defaults are cast directly to their enum types.
      /// </summary>
      private void LoadDefault() {
         DropboxFolder = Settings.Default.DropboxFolder;
         GDriveFolder = Settings.Default.GDriveFolder;
         LocalFolder = Settings.Default.LocalFolder;
         DefaultDestinationFolder = (DestinationFolder) Settings.Default.DefaultDestinationFolder;
         DefaultEncryptionKey = (KeyType) Settings.Default.DefaultEncryptionKey;
         IsShowFinishEncryption = Settings.Default.IsShowFinishEncryption;
         KeepOriginalFile = Settings.Default.KeepOriginalFile;
         DefaultSharedTarget = (SharedTarget) Settings.Default.DefaultSharedTarget;
         SharedGroups = Settings.Default.SharedGroups;
         SharedUsers = Settings.Default.SharedUsers;
         TimeShareLimit = Settings.Default.TimeShareLimit;
      }

      /// <summary>
      /// Returns true when encryption is forbidden, after blanking every folder and marking the key
      /// NotAvailable. These changes stay in memory only, because Validate returns before saving.
      /// </summary>
      private bool ValidateCanEncrypt() {
         if (!Permission.EncryptFile) {
            DropboxFolder = string.Empty;
            GDriveFolder = string.Empty;
            LocalFolder = string.Empty;
            DefaultDestinationFolder = DestinationFolder.Default;
            DefaultEncryptionKey = KeyType.NotAvailable;
            return true;
         }
         return false;
      }

      /// <summary>
      /// First clears the folders of forbidden cloud services. Then a default destination on a
      /// forbidden service, or any value other than Dropbox, GDrive or LocalDrive, becomes
      /// LocalDrive. For example, Dropbox with Dropbox storage disallowed becomes LocalDrive, and
      /// Default also becomes LocalDrive.
      /// </summary>
      private void ValidateDestinationFolder() {
         if (!Permission.EncryptFileStoreDropbox) {
            DropboxFolder = string.Empty;
         }
         if (!Permission.EncryptFileStoreGDrive) {
            GDriveFolder = string.Empty;
         }

         switch (DefaultDestinationFolder) {
            case DestinationFolder.Dropbox: {
               if (!Permission.EncryptFileStoreDropbox) {
                  DefaultDestinationFolder = DestinationFolder.LocalDrive;
               }
               break;
            }
            case DestinationFolder.GDrive: {
               if (!Permission.EncryptFileStoreGDrive) {
                  DefaultDestinationFolder = DestinationFolder.LocalDrive;
               }
               break;
            }
            case DestinationFolder.LocalDrive: {
               break;
            }
            default: {
                  DefaultDestinationFolder = DestinationFolder.LocalDrive;
               break;
            }
         }
      }

      private void ValidateKeepOriginalFile() {
         if (!Permission.EncryptFileKeepOriginal) {
            KeepOriginalFile = false;
         }
      }

      /// <summary>
      /// With no key type enabled the result is NotAvailable. Otherwise a choice that is not
      /// enabled, or any other value such as None, is replaced by GetAllowedKeyType. For example,
      /// Both with only software keys enabled becomes SoftwareKey.
      /// </summary>
      private void ValidateKeyType() {
         var isHwKeyEnabled = Permission.IsHardwareKeyEnabled;
         var isSWPlusHWEnabled = Permission.IsSWPlusHWEnabled;
         var isSwKeyEnabled = Permission.IsSoftwareKeyEnabled;

         if (!isHwKeyEnabled && !isSWPlusHWEnabled && !isSwKeyEnabled) {
            DefaultEncryptionKey = KeyType.NotAvailable;
            return;
         }

         switch (DefaultEncryptionKey) {
            case KeyType.HardwareKey: {
               if (!isHwKeyEnabled) {
                  DefaultEncryptionKey = GetAllowedKeyType();
               }
               break;
            }
            case KeyType.Both: {
               if (!isSWPlusHWEnabled) {
                  DefaultEncryptionKey = GetAllowedKeyType();
               }
               break;
            }
            case KeyType.SoftwareKey: {
               if (!isSwKeyEnabled) {
                  DefaultEncryptionKey = GetAllowedKeyType();
               }
               break;
            }
            default: {
                  DefaultEncryptionKey = GetAllowedKeyType();
                  break;
            }
         }
      }

      /// <summary>
      /// Resets sharing choices the permission does not allow: clears the time limit, falls back to
      /// sharing with a single user, and drops the user list if it names more than one user.
      /// </summary>
      private void ValidateSharing() {
         if (!Permission.TimeEncryptionEnabled) {
            TimeShareLimit = default(DateTime);
         }
         if (!Permission.TeamEncryptionEnabled) {
            DefaultSharedTarget = SharedTarget.User;
         }
         if (!Permission.CanShareWithManyUsers) {
            // The shared converter turns the stored text back into a list; a list of exactly one
            // user is kept.
            var users = EnumerableToStringConverter.Instance.ConvertBack<List<string>>(SharedUsers);
            if (users.Count > 1) {
               SharedUsers = null;
            }
         }
      }
   }
}
