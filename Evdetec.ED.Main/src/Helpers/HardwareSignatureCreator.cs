/*
 * Creates a new digital signature for a hardware key. The supplied hash and a 16-byte salt taken
 * from the native AES IV generator go through PBKDF2 with 1000 iterations, and the 16-byte result
 * and the salt are stored on the Key in the Initialized state. The dongle description is then
 * written to the device and the serial is recorded as verified. The registry entry is cleared
 * first, so if any later step throws, the exception propagates and the serial stays unverified.
 */
namespace Evdetec.ED.Main.Helpers
{
    using System;
    using System.Security.Cryptography;
    using Cryptography;
    using JetBrains.Annotations;
    using Models;

    public class HardwareSignatureCreator : HardwareSignatureHandler
    {
        /// <summary>
        /// Becomes true only after Execute has finished every step; an exception leaves it false.
        /// </summary>
        private bool _isSignatureInitialized = false;

        public HardwareSignatureCreator([NotNull]Key hardwareKey)
            : base(hardwareKey)
        {
        }

        public override bool IsSignatureInitialized
        {
            get { return this._isSignatureInitialized; }
        }

        public override bool Execute(byte[] hash)
        {
            RegisterHelper.ClearVerifiedHardwareKey();

            this.GenerateDigitalSignature(hash);

            this.WriteDongleDescription();

            RegisterHelper.SetVerifiedHardwareKey(this.HardwareKey.Serial);

            this._isSignatureInitialized = true;

            return true;
        }

        private void WriteDongleDescription()
        {
            // Execute calls this only after the key's DigitalSignature has been replaced, so both
            // structures are built from the updated key.
            DongleContext dongleContext = KeyHelper.GetDongleContext(HardwareKey);
            DongleDescription dongleDescription = KeyHelper.GetDongleDescription(HardwareKey);

            DongleImport.setdongledesc(ref dongleContext, ref dongleDescription);
        }

        private void GenerateDigitalSignature(byte[] credentialsHashBytes)
        {
            byte[] saltBytes = this.GenerateSalt();
            var hashedPasswordBytes = new byte[16];

            // Rfc2898DeriveBytes is PBKDF2 with HMAC-SHA1 by default; HardwareSignatureVerifier
            // repeats the same salt, iteration count and length to check a hash.
            var deriveBytes = new Rfc2898DeriveBytes(credentialsHashBytes, saltBytes, 1000);

            // Takes exactly the first 16 derived bytes, the length that the verifier compares.
            Buffer.BlockCopy(deriveBytes.GetBytes(16), 0, hashedPasswordBytes, 0, 16);

            // Благодаря этой строчке ключ помечается как "готовый к внесению в БД"
            this.HardwareKey.DigitalSignature = new DigitalSignature(hashedPasswordBytes, saltBytes, DigitalState.Initialized);
        }

        private byte[] GenerateSalt()
        {
            var cryptContext = new CryptContext();
            // The key size is set before generation so the IV is produced for a 16-byte key.
            cryptContext.KeySize = 16;
            if (AESImport.ivgenerate(ref cryptContext) < 0)
            {
                // A negative native result means no IV was generated, and signing stops before
                // anything is written to the key or the registry.
                throw new InvalidOperationException();
            }
            var saltBytes = new byte[16];
            Buffer.BlockCopy(cryptContext.AesIV, 0, saltBytes, 0, 16);
            return saltBytes;
        }
    }
}
