/*
 * Finds plugged USB dongles through the native DongleImport calls and ties the first one to the
 * user's account. RegisterHardwareKey checks the server connection, takes the first dongle and
 * hands it to InitializeDongle. That method needs a server key record, matching ids and memory,
 * and confirmed credentials before it calls UpdateHardwareKey. It then writes the server's due
 * date, the last-used date and version 1.1 back to the dongle. A dongle with a stored due date
 * counts as initialized: GetHardwareKey accepts only such a dongle, InitializeDongle refuses one,
 * and the serial of a registered or server key is saved to user settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evdetec.ED.Main.Cryptography;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Localization.Cryptography;
using Evdetec.ED.Main.Localization.Login;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.ED.Main.ViewModels.Cryptography;
using JetBrains.Annotations;
using Evdetec.DAL.Exceptions;
using Evdetec.UIShared;

namespace Evdetec.ED.Main.Models {
  /// <summary>
  /// Менеджер для работы с аппаратным ключом
  /// </summary>
  public class HardwareManager {
    #region Fields

    /// <summary>
    /// The services are taken once from the application-wide provider in the constructor and reused
    /// by every call.
    /// </summary>
    private readonly IAccountService _accountService;
    private readonly ICryptographyService _cryptographyService;
    private readonly IMessageBoxService _messageBoxService;
    private IViewModelService _viewModelService;

    #endregion

    #region Constructors

    /// <summary>
    /// Конструктор.
    /// </summary>
    public HardwareManager() {
      _cryptographyService = ApplicationServicesProvider.Instance.Provider.CryptographyService;
      _accountService = ApplicationServicesProvider.Instance.Provider.AccountService;
      _messageBoxService = ApplicationServicesProvider.Instance.Provider.MessageBoxService;
      _viewModelService = ApplicationServicesProvider.Instance.Provider.ViewModelService;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Получить ключ.
    /// </summary>
    /// <returns>Аппаратный ключ.</returns>
    /// <exception cref="NoInitializedException">Не был проинициализирован.</exception>
    [NotNull]
    public Key GetHardwareKey() {
      // Only the first dongle found is used; ToList runs the lazy native enumeration exactly once.
      var dongles = GetDongles().ToList();
      var hardwareKey = dongles.FirstOrDefault();

      if (hardwareKey == null) {
        // With no dongle plugged this throws KeyNotFoundException. A dongle whose stored due-date
        // ticks are not above zero has no DueTo and gives NoInitializedException.
        throw new KeyNotFoundException();
      }

      if (!hardwareKey.DueTo.HasValue) {
        throw new NoInitializedException();
      }

      // Keys read from a dongle are built as KeyType.Both; the returned key is relabelled as a
      // hardware key.
      hardwareKey.KeyType = KeyType.HardwareKey;

      return hardwareKey;
    }

    /// <summary>
    /// Зарегистрировать ключ.
    /// </summary>
    /// <returns>Результат регистрации.</returns>
    public bool RegisterHardwareKey() {
      var dongles = GetDongles().ToList();

      // When the server does not answer, the user gets both an information notice and an error,
      // and nothing is written to the dongle.
      if (!_accountService.Ping()) {
        _messageBoxService.ShowInformation(LoginStrings.NoConnectionBalloonMessage);
        _messageBoxService.ShowError(LoginStrings.NoConnectionMessage);

        return false;
      }

      var hardwareKey = dongles.FirstOrDefault();

      if (hardwareKey == null) {
        _messageBoxService.ShowError(CryptographyStrings.DongleNotInsertedForRegistrationError);

        return false;
      }

      // The result is InitializeDongle's, which is true only after the dongle has been written.
      return InitializeDongle(hardwareKey);
    }

    /// <summary>
    /// Обновить информацию о ключе.
    /// </summary>
    public void UpdateDongleInformation() {
      // Without a logged-in account nothing is read or saved.
      if (!_accountService.IsLoggined()) {
        return;
      }

      // The serial saved here comes from the server's key record, not from the plugged dongle.
      var key = _cryptographyService.GetKey(KeyType.Both);

      if (key != null) {
        SaveDongleInformation(key);
      }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Инициализировать ключ.
    /// </summary>
    /// <param name="hardwareKey">Ключ.</param>
    /// <returns>Результат инициализации.</returns>
    private bool InitializeDongle(Key hardwareKey) {
      // A dongle can be registered only if the server already holds a key record; that record is
      // also what the dongle is compared against.
      Key registeredKey = _cryptographyService.GetKey(KeyType.Both);

      if (registeredKey == null) {
        _messageBoxService.ShowError(CryptographyStrings.DongleNotAddedToDbError);

        return false;
      }

      // A dongle that already carries a due date counts as registered and is refused without any
      // message.
      if (hardwareKey.DueTo.HasValue) {
        return false;
      }

      try {
        // Ключ ключом, но аккаунт и его лицензия должны быть одинаковы
        if (!CompareDongle(hardwareKey, registeredKey)) {
          _messageBoxService.ShowError(MessageTranslator.Instance.GetMessage(LocalizableMessage.DongleNotValid));

          return false;
        }

        using (Work work = WorkWatcher.Default.StartWork(WorkAction.RegisterUsbKey)) {
          var usbKeyCreator = new HardwareSignatureCreator(hardwareKey);
          CredentialsViewModel credentials = _viewModelService.ShowCredentials(usbKeyCreator);

          // If the user cancels the credentials dialog, the work is cancelled and nothing is sent
          // to the server or written to the dongle.
          if (credentials.IsNeedCancelAction) {
            work.Cancel();
            return false;
          }

          try {
            _cryptographyService.UpdateHardwareKey(hardwareKey);
          } catch (ErrorRequestException) {
            // Cancelled here, before the using block ends it as a success.
            work.Cancel();
            throw;
          }
          // The server key is read again after the update and its due date is copied, so the
          // dongle stores the date the server assigned.
          var resultKey = _cryptographyService.GetKey(KeyType.Both);
          hardwareKey.DueTo = resultKey.DueTo;
          // Each Write call reads the dongle description, changes its own fields and writes the
          // description back, so the three writes land one after another in the same record.
          hardwareKey.WriteDueTo();
          hardwareKey.WriteLastUsedDate();
          hardwareKey.WriteVersion(1, 1);
          // The serial is saved last, only after all dongle writes have returned.
          SaveDongleInformation(hardwareKey);
        }

        return true;
      } catch (ErrorRequestException ex) {
        // Any request error in this block, including the one rethrown after the update, clears the
        // signature stored on the dongle before the error is reported.
        hardwareKey.ClearDigitalSignature();

        // Error id 21 gets its own message and returns false. Other request errors go to the
        // global exception handler and then fall through to false.
        if (ex.ErrorMessageId == 21) {
          _messageBoxService.ShowError(CryptographyStrings.DongleRegisteredByAnotherUser);

          return false;
        }

        MainRegistry.Instance.ExceptionHandler.AsyncHandle(ex);
      }

      return false;
    }

    /// <summary>
    /// Сравнить ключи.
    /// </summary>
    /// <param name="hardwareKey">Ключ аппаратный.</param>
    /// <param name="registeredKey">Ключ серверный.</param>
    /// <returns>Результат сравнения.</returns>
    private bool CompareDongle(Key hardwareKey, Key registeredKey) {
      // Each id is checked only when the server value is non-empty, and it must match
      // case-insensitively. So a server value of "0000001a" accepts a dongle value of "0000001A",
      // and an empty server serial accepts any serial. The memory value must always match exactly.
      if (!String.IsNullOrEmpty(registeredKey.DeveloperId) &&
          !registeredKey.DeveloperId.Equals(hardwareKey.DeveloperId, StringComparison.InvariantCultureIgnoreCase)) {
        return false;
      }

      if (!String.IsNullOrEmpty(registeredKey.ProductId) &&
          !registeredKey.ProductId.Equals(hardwareKey.ProductId, StringComparison.InvariantCultureIgnoreCase)) {
        return false;
      }

      if (!String.IsNullOrEmpty(registeredKey.Serial) &&
          !registeredKey.Serial.Equals(hardwareKey.Serial, StringComparison.InvariantCultureIgnoreCase)) {
        return false;
      }

      if (!String.IsNullOrEmpty(registeredKey.HexKey) &&
          !registeredKey.HexKey.Equals(hardwareKey.HexKey, StringComparison.InvariantCultureIgnoreCase)) {
        return false;
      }

      if (registeredKey.MemoryValue != hardwareKey.MemoryValue) {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Получить ключи.
    /// </summary>
    /// <returns>Ключи.</returns>
    [NotNull]
    private IEnumerable<Key> GetDongles() {
      // As an iterator, this body runs only when the caller enumerates it, and it runs again on
      // each new enumeration. plugeddongle reports how many dongles are attached; with zero,
      // nothing is yielded and enumdongle is never called.
      int count = 0;
      DongleImport.plugeddongle(ref count);

      if (count != 0) {
        var dongleDescription = new DongleDescription();

        DongleContext[] dongles;
        DongleImport.enumdongle(out dongles, ref count);

        // The loop follows the length of the array filled by enumdongle, not the earlier count.
        for (int i = 0; i < dongles.Length; i++) {
          var key = new DongleKey();
          DongleImport.keyfromdongle(ref dongles[i], ref key);
          int memoryValue = 0;
          // The integer at memory index 0 is read into the description before the Key is built, so
          // it becomes Key.MemoryValue.
          DongleImport.getint(ref dongles[i], 0, ref memoryValue);
          DongleImport.getdongledesc(ref dongles[i], ref dongleDescription);
          dongleDescription.MemoryValue = (uint) memoryValue;

          yield return new Key(dongles[i], dongleDescription, key.Key);
        }
      }
    }

    /// <summary>
    /// Сохранить информацию о ключе.
    /// </summary>
    /// <param name="key">Ключ.</param>
    private void SaveDongleInformation(Key key) {
      // A key without a serial leaves the stored setting unchanged.
      if (string.IsNullOrEmpty(key.Serial)) {
        return;
      }

      UserSettings.Current.Serial = key.Serial;
      UserSettings.Current.Save();
    }

    #endregion
  }

  /// <summary>
  /// Исключение: не проиницилизирован.
  /// </summary>
  public class NoInitializedException : Exception {
  }
}
