/*
 * Holds the user's feature flags in one lazily created instance whose properties raise change
 * notifications for data binding. Initialize must run before LoadFeatures, because LoadFeatures
 * uses the account and miscellaneous services that Initialize stores. For a logged-in user,
 * LoadFeatures fetches the feature list, turns every flag off, then turns on the flag for each
 * known feature id. After a load the flags therefore show only the server's list; before the first
 * load the field defaults apply.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.ED.Main.Services;
using Evdetec.DAL.Param;

namespace Evdetec.ED.Main.Models {
  /// <summary>
  /// Типы прав для фич
  /// </summary>
  public class Permission : ObservableObject, IPermission {
    #region Fields

    /// <summary>
    /// Экземпляр класса.
    /// </summary>
    private static readonly Lazy<Permission> _instance = new Lazy<Permission>(() => { return new Permission(); });

    private IAccountService _accountService;
    /// <summary>
    /// Before the first load, the software key, file encryption, keeping the original, both cloud
    /// stores, sharing and advertising are on. The hardware key, combined keys, team and time
    /// encryption and multi-user sharing are off.
    /// </summary>
    private bool _canShareWithManyUsers;
    private bool _encryptFile = true;
    private bool _encryptFileKeepOriginal = true;
    private bool _encryptFileStoreDropbox = true;
    private bool _encryptFileStoreGDrive = true;
    private bool _isHardwareKeyEnabled;
    private bool _isSoftwareKeyEnabled = true;
    private bool _isSwPlusHwEnabled;
    private IMiscellaneous _miscellaneousService;
    private bool _shareWithUsers = true;
    private bool _showAdvertisement = true;
    private bool _teamEncryptionEnabled;
    private bool _timeEncryptionEnabled;
    #endregion

    /// <summary>
    /// Конструктор.
    /// </summary>
    private Permission() {
    }

    #region Properties

    /// <summary>
    /// Получить экземпляр <see cref="Permission" />.
    /// </summary>
    public static Permission Instance {
      get {
        return _instance.Value;
      }
    }

    public bool CanShareWithManyUsers {
      get {
        return _canShareWithManyUsers;
      }
      // Every flag setter in this class returns early when the value is unchanged, so
      // PropertyChanged fires only on a real change.
      set {
        if (_canShareWithManyUsers == value) {
          return;
        }

        _canShareWithManyUsers = value;
        RaisePropertyChanged("CanShareWithManyUsers");
      }
    }

    public bool EncryptFile {
      get {
        return _encryptFile;
      }
      set {
        if (_encryptFile == value) {
          return;
        }

        _encryptFile = value;
        RaisePropertyChanged("EncryptFile");
      }
    }

    public bool EncryptFileKeepOriginal {
      get {
        return _encryptFileKeepOriginal;
      }
      set {
        if (_encryptFileKeepOriginal == value) {
          return;
        }

        _encryptFileKeepOriginal = value;
        RaisePropertyChanged("EncryptFileKeepOriginal");
      }
    }

    public bool EncryptFileStoreDropbox {
      get {
        return _encryptFileStoreDropbox;
      }
      set {
        if (_encryptFileStoreDropbox == value) {
          return;
        }

        _encryptFileStoreDropbox = value;
        RaisePropertyChanged("EncryptFileStoreDropbox");
      }
    }

    public bool EncryptFileStoreGDrive {
      get {
        return _encryptFileStoreGDrive;
      }
      set {
        if (_encryptFileStoreGDrive == value) {
          return;
        }

        _encryptFileStoreGDrive = value;
        RaisePropertyChanged("EncryptFileStoreGDrive");
      }
    }

    public bool IsHardwareKeyEnabled {
      get {
        return _isHardwareKeyEnabled;
      }
      set {
        if (_isHardwareKeyEnabled == value) {
          return;
        }

        _isHardwareKeyEnabled = value;
        RaisePropertyChanged("IsHardwareKeyEnabled");
      }
    }

    public bool IsSWPlusHWEnabled {
      get {
        return _isSwPlusHwEnabled;
      }
      set {
        if (_isSwPlusHwEnabled == value) {
          return;
        }

        _isSwPlusHwEnabled = value;
        RaisePropertyChanged("IsSWPlusHWEnabled");
      }
    }

    public bool IsSoftwareKeyEnabled {
      get {
        return _isSoftwareKeyEnabled;
      }
      set {
        if (_isSoftwareKeyEnabled == value) {
          return;
        }

        _isSoftwareKeyEnabled = value;
        RaisePropertyChanged("IsSoftwareKeyEnabled");
      }
    }

    /// <summary>
    /// The value comes from CanShareWithManyUsers: 1 when that flag is off, Int32.MaxValue when it
    /// is on. This property raises no change notification of its own.
    /// </summary>
    public int MaxShareUsers {
      get {
        if (!CanShareWithManyUsers) {
          return 1;
        }

        return Int32.MaxValue;
      }
    }

    public bool ShareWithUsers {
      get {
        return _shareWithUsers;
      }
      set {
        if (_shareWithUsers == value) {
          return;
        }

        _shareWithUsers = value;
        RaisePropertyChanged("ShareWithUsers");
      }
    }

    public bool ShowAdvertisement {
      get {
        return _showAdvertisement;
      }
      set {
        if (_showAdvertisement == value) {
          return;
        }

        _showAdvertisement = value;
        RaisePropertyChanged("ShowAdvertisement");
      }
    }

    public bool TeamEncryptionEnabled {
      get {
        return _teamEncryptionEnabled;
      }
      set {
        if (_teamEncryptionEnabled == value) {
          return;
        }

        _teamEncryptionEnabled = value;
        RaisePropertyChanged("TeamEncryptionEnabled");
      }
    }

    public bool TimeEncryptionEnabled {
      get {
        return _timeEncryptionEnabled;
      }
      set {
        if (_timeEncryptionEnabled == value) {
          return;
        }

        _timeEncryptionEnabled = value;
        RaisePropertyChanged("TimeEncryptionEnabled");
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Инициализировать.
    /// </summary>
    public void Initialize() {
      // LoadFeatures needs both services, and they are taken from the provider here rather than in
      // the private constructor.
      _accountService = ApplicationServicesProvider.Instance.Provider.AccountService;
      _miscellaneousService = ApplicationServicesProvider.Instance.Provider.Miscellaneous;
    }

    /// <summary>
    /// Загрузить фичи.
    /// </summary>
    public void LoadFeatures() {
      // For a user who is not logged in, the current flags are kept, whether they are defaults or
      // last loaded values.
      if (!_accountService.IsLoggined()) {
        return;
      }

      // The list is fetched before anything is cleared, so a failed fetch leaves the flags as they
      // were.
      IEnumerable<FeatureData> features = _miscellaneousService.GetUserFeatures();

      // Clearing first turns off any feature missing from the list. A flag that is on both before
      // and after still raises two notifications, off and then on.
      ClearFeatures();

      foreach (FeatureData f in features) {
        // Ids are decimal text. A non-numeric id throws FormatException after the clear, leaving
        // only the features before it set.
        SetFeature(Int32.Parse(f.Id));
      }
    }

    /// <summary>
    /// Сбросить установки.
    /// </summary>
    private void ClearFeatures() {
      IsSoftwareKeyEnabled = false;
      IsHardwareKeyEnabled = false;
      IsSWPlusHWEnabled = false;
      EncryptFile = false;
      EncryptFileKeepOriginal = false;
      EncryptFileStoreGDrive = false;
      EncryptFileStoreDropbox = false;
      ShowAdvertisement = false;
      ShareWithUsers = false;
      TeamEncryptionEnabled = false;
      TimeEncryptionEnabled = false;
      CanShareWithManyUsers = false;
    }

    /// <summary>
    /// Установить фичу.
    /// </summary>
    /// <param name="featureId">Идентификатор фичи.</param>
    private void SetFeature(int featureId) {
      // Ids 1 to 11 and 17 each turn on one flag. Any other id is ignored, and a repeated id has
      // no further effect.
      switch (featureId) {
        case 1:
          IsSoftwareKeyEnabled = true;
          break;
        case 2:
          IsHardwareKeyEnabled = true;
          break;
        case 3:
          IsSWPlusHWEnabled = true;
          break;
        case 4:
          EncryptFile = true;
          break;
        case 5:
          EncryptFileKeepOriginal = true;
          break;
        case 6:
          EncryptFileStoreGDrive = true;
          break;
        case 7:
          EncryptFileStoreDropbox = true;
          break;
        case 8:
          ShowAdvertisement = true;
          break;
        case 9:
          ShareWithUsers = true;
          break;
        case 10:
          TeamEncryptionEnabled = true;
          break;
        case 11:
          TimeEncryptionEnabled = true;
          break;
        case 17:
          CanShareWithManyUsers = true;
          break;
      }
    }

    #endregion
  }
}
