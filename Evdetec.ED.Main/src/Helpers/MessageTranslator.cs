/*
 * Singleton that maps LocalizableMessage values to localized strings taken from the resource
 * classes. Initialize must run once before lookups; until then GetMessage returns null for every
 * message, and calling Initialize a second time throws because Add rejects duplicate keys. Each
 * lookup is sent to the main dispatcher, so the dictionary is read on that thread and never
 * concurrently from worker threads. The main dispatcher is the one set on DispatcherFactory, or
 * the current application's dispatcher otherwise.
 */
using System;
using System.Collections.Generic;
using Evdetec.ED.Main.Localization.Cryptography;
using Evdetec.ED.Main.Localization.Login;
using Evdetec.ED.Main.Localization.Tray;

namespace Evdetec.ED.Main.Helpers
{
    public class MessageTranslator
    {
        private readonly Dictionary<LocalizableMessage, String> _messageDictionary = new Dictionary<LocalizableMessage, String>();
        /// <summary>
        /// Lazy creates the single instance on first access to Instance, and only once even with
        /// concurrent callers.
        /// </summary>
        private static readonly Lazy<MessageTranslator> _lazy = new Lazy<MessageTranslator>(() => new MessageTranslator());
        
        private MessageTranslator()
        {
            
        }

        public static MessageTranslator Instance
        {
            get
            {
                return _lazy.Value;
            }
        }

        /// <summary>
        /// Runs TryGetValue through InvokeHelper, which executes the lambda inline when the caller
        /// is already on the main dispatcher's thread and otherwise blocks on a synchronous Invoke.
        /// The found flag and the text come back through captured locals.
        /// </summary>
        public string GetMessage(LocalizableMessage message)
        {
            bool result = false;
            string localizableMessage = null;
            InvokeHelper.Invoke(DispatcherFactory.Instance.GetMainDispatcher(),
                () =>
                {
                    result = _messageDictionary.TryGetValue(message, out localizableMessage);
                });

            if (!result)
            {
                // A message without a registration yields null, not its enum name.
                return null;
            }

            return localizableMessage;
        }

        /// <summary>
        /// The resource strings are copied when this method runs, so later changes to those
        /// properties do not reach the dictionary.
        /// </summary>
        public void Initialize()
        {
            _messageDictionary.Add(LocalizableMessage.CantDeleteEncryptedFile, CryptographyStrings.CantDeleteEncryptedFile);
            _messageDictionary.Add(LocalizableMessage.ConfirmTitle, TrayStrings.ConfirmTitle);
            _messageDictionary.Add(LocalizableMessage.ErrorTitle, TrayStrings.GoCryptErrorTitle);
            _messageDictionary.Add(LocalizableMessage.EncryptNotFoundDongle, CryptographyStrings.EncryptNotFoundDongle);
            _messageDictionary.Add(LocalizableMessage.OfflineMode, CryptographyStrings.OfflineMode);
            _messageDictionary.Add(LocalizableMessage.NoHardwareKeyInDatabase, CryptographyStrings.NoHardwareKeyInDatabase);
            _messageDictionary.Add(LocalizableMessage.HardwareKeyInvalid, CryptographyStrings.HardwareKeyInvalid);
            _messageDictionary.Add(LocalizableMessage.DongleNotValid, CryptographyStrings.DongleNotValid);
            _messageDictionary.Add(LocalizableMessage.GivenFileDoesNotBelongUser, CryptographyStrings.GivenFileDoesNotBelongUser);
            _messageDictionary.Add(LocalizableMessage.InvalidEmailOrPasswordError, LoginStrings.InvalidEmailOrPasswordError);
            _messageDictionary.Add(LocalizableMessage.NeedVerifyUsbKey, CryptographyStrings.NeedVerifyUsbKey);
            _messageDictionary.Add(LocalizableMessage.NeedLoginForVerifyUsbKey, CryptographyStrings.NeedLoginForVerifyUsbKey);
            _messageDictionary.Add(LocalizableMessage.UsbKeyUpdatedSuccessfully, CryptographyStrings.UsbKeyUpdatedSuccessfully);
        }
        
    }
}
