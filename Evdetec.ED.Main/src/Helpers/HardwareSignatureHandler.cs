/*
 * Base class for the signature creator and verifier, which share one static registry helper for
 * the verified serial. Create decides which handler, if any, a connected key needs. The decision
 * depends on whether the key already carries an initialized signature, whether the server answers
 * a ping, whether the user is logged in, and whether the registry already holds this key's serial.
 * Derived classes do their work in Execute, which receives the credentials hash.
 */
namespace Evdetec.ED.Main.Helpers
{
    using System;
    using Cryptography;
    using JetBrains.Annotations;
    using Models;
    using Services;
    using Services.Contracts;
    using UIShared;

    public abstract class HardwareSignatureHandler
    {
        /// <summary>
        /// Static, so the registry path is read once and the same helper serves every creator and
        /// verifier.
        /// </summary>
        protected static readonly RegisterHelper RegisterHelper = new RegisterHelper(ApplicationConfiguration.Default.RegKeyPath);

        protected HardwareSignatureHandler([NotNull]Key hardwareKey)
        {
            if (hardwareKey == null)
            {
                throw new ArgumentNullException("hardwareKey");
            }

            this.HardwareKey = hardwareKey;
        }

        public abstract bool IsSignatureInitialized { get; }

        public bool IsDongleRegistered
        {
            // A key counts as registered exactly when DueTo holds a value.
            get { return this.HardwareKey.DueTo.HasValue; }
        }

        protected Key HardwareKey { get; private set; }

        public static HardwareSignatureHandler Create(Key hardwareKey)
        {
            // Cases: no signature and no ping returns null; no signature with ping returns a
            // creator; a signed key while pinged and logged in returns null; a signed key whose
            // serial differs from the registry returns a verifier; otherwise null. hardwareKey and
            // its DigitalSignature must not be null.
            var accountService = ApplicationServicesProvider.Instance.Provider.AccountService;

            var isPingSuccessful = accountService.Ping();

            if (!hardwareKey.DigitalSignature.IsInitialized)
            {
                if (!isPingSuccessful)
                {
                    // если сервер недоступен то выход с ошибкой
                    return null;
                }
                return new HardwareSignatureCreator(hardwareKey);
            }

            else
            {
                // Условие определяет что создан ключ с успешной авторизацией
                if (isPingSuccessful && accountService.IsLoggined())
                {
                    return null;
                }

                // Получить вторую часть ключа для верификации из реестра,
                // которую мы создали при последней успешной авторизации.
                var verifiedSerial = RegisterHelper.GetVerifiedHardwareKey();

                // Если серийник в реестре не соответствует серийнику подключенного ключ, идет верификация
                if (!hardwareKey.Serial.Equals(verifiedSerial))
                {
                    return new HardwareSignatureVerifier(hardwareKey);
                }
                return null;
            }
        }

        public bool CompareKey(Key key)
        {
            // Equality here is whatever Key.Equals defines.
            return this.HardwareKey.Equals(key);
        }

        public abstract bool Execute(byte[] hash);
    }
}
