/*
 * Re-encrypts one file with the hardware key. DecryptionManager decrypts it in the DecryptForShare
 * state, EncryptionManager encrypts the decrypted output, and the result is moved next to the
 * input, which is then deleted. ReEncrypt does this synchronously and returns the new file name or
 * null. ReEncryptAsync runs it on a BackgroundWorker and passes the same value to ReEncryptionEnd.
 */
using System;
using System.ComponentModel;
using System.IO;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.UIShared;

namespace Evdetec.ED.Main.Models {
  /// <summary>
  /// Менеджер для работы с ReEncryption
  /// </summary>
  public class ReEncryptionManager {
    #region Fields

    /// <summary>
    /// Subscribers receive the new file name, or null when re-encryption produced no file or threw.
    /// </summary>
    public EventHandler<Evdetec.UIShared.EventArgs<string>> ReEncryptionEnd;

    private IAccountService _accountService;
    private ICryptographyService _cryptographyService;
    private string _inputFileName;
    private IMessageBoxService _messageBoxService;
    private IShareService _shareService;
    private IViewModelService _viewModelService;

    #endregion

    #region Constructors

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="inputFileName">Имя файла для перешифрования.</param>
    public ReEncryptionManager(string inputFileName) {
      Initialize(inputFileName);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Перешифровать файл.
    /// </summary>
    /// <returns>Имя перешифрованного файла.</returns>
    public string ReEncrypt() {
      var manager = new DecryptionManager(_inputFileName, false, DecryptionState.DecryptForShare);

      // A failed validation or decryption returns null before anything is encrypted.
      if (!manager.Validate()) {
        return null;
      }

      if (!manager.Decrypt(String.Empty)) {
        return null;
      }

      string decryptedFileName = manager.TargetFileName;

      EncryptionManager encryptionManager = EncryptionManager.Create(decryptedFileName);
      // The key type must be set before Encrypt is called.
      encryptionManager.KeyType = KeyType.HardwareKey;
      bool isEncrypted = encryptionManager.Encrypt(EncryptAdditionalAction.ReEncrypt, DestinationFolder.CurrentPlace);

      if (!isEncrypted) {
        return null;
      }

      if (!String.IsNullOrEmpty(encryptionManager.TargetFileName)) {
        // For example, input "docs/a.dat" and target "tmp/b.dat" move the result to "docs/b.dat"
        // and return the bare name "b.dat". File.Move throws IOException if that name already
        // exists in the input folder, and the exception leaves ReEncrypt.
        string folder = Path.GetDirectoryName(_inputFileName);
        string name = Path.GetFileName(encryptionManager.TargetFileName);

        if (!String.IsNullOrEmpty(name)) {
          string fileName = Path.Combine(folder, name);
          File.Move(encryptionManager.TargetFileName, fileName);
          try {
            // A failed delete only shows an error. The new name is still returned, so the original
            // encrypted file can remain beside the new one.
            File.Delete(_inputFileName);
          } catch (Exception) {
            _messageBoxService.ShowError(MessageTranslator.Instance.GetMessage(LocalizableMessage.CantDeleteEncryptedFile));
          }

          return name;
        }
      }

      return null;
    }

    public void ReEncryptAsync() {
      // Each call creates a new worker, and both handlers are attached before RunWorkerAsync so
      // that completion cannot be missed.
      var backgroundWorker = new BackgroundWorker();
      backgroundWorker.DoWork += WorkerOnDoWork;
      backgroundWorker.RunWorkerCompleted += WorkerOnRunWorkerCompleted;

      backgroundWorker.RunWorkerAsync();
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Инициализировать объект.
    /// </summary>
    /// <param name="inputFileName">Имя входного файла.</param>
    private void Initialize(string inputFileName) {
      // The services are captured once per manager from the application-wide provider.
      _inputFileName = inputFileName;
      _messageBoxService = ApplicationServicesProvider.Instance.Provider.MessageBoxService;
      _viewModelService = ApplicationServicesProvider.Instance.Provider.ViewModelService;
      _cryptographyService = ApplicationServicesProvider.Instance.Provider.CryptographyService;
      _shareService = ApplicationServicesProvider.Instance.Provider.ShareService;
      _accountService = ApplicationServicesProvider.Instance.Provider.AccountService;
    }

    private void RaiseReEncryptionEnd(string fileName) {
      if (ReEncryptionEnd != null) {
        ReEncryptionEnd(this, new Evdetec.UIShared.EventArgs<string>(fileName));
      }
    }

    #endregion

    #region Workers

    private void WorkerOnDoWork(object sender, DoWorkEventArgs e) {
      e.Result = ReEncrypt();
    }

    private void WorkerOnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
      // A null result means the re-encryption failed or was stopped. An exception inside the
      // worker also gives null: Result is read only when the worker did not fail.
      RaiseReEncryptionEnd(e.Error == null ? e.Result as string : null);
    }

    #endregion
  }
}
