/*
 * Checks a credentials hash against the key's stored signature by deriving 16 bytes again with the
 * stored salt and the same PBKDF2 settings the creator uses. The serial is recorded as verified
 * only when the bytes match.
 */
namespace Evdetec.ED.Main.Helpers
{
    using System;
    using System.Linq;
    using System.Security.Cryptography;
    using JetBrains.Annotations;
    using Models;

    public class HardwareSignatureVerifier : HardwareSignatureHandler
    {
        public HardwareSignatureVerifier([NotNull]Key hardwareKey)
            : base(hardwareKey)
        {
        }

        public override bool IsSignatureInitialized
        {
            // Create builds a verifier only for keys whose signature is already initialized.
            get { return true; }
        }

        public override bool Execute(byte[] hash)
        {
            // Clearing first means a failed or throwing check leaves no verified serial behind.
            RegisterHelper.ClearVerifiedHardwareKey();
            if (!this.VerifyDigitalSignature(hash))
            {
                return false;
            }

            RegisterHelper.SetVerifiedHardwareKey(this.HardwareKey.Serial);
            return true;
        }

        private bool VerifyDigitalSignature(byte[] credentialsHashBytes)
        {
            var digitalSignature = this.HardwareKey.DigitalSignature;
            var verifiedSignatureHash = new byte[16];

            var deriveBytes = new Rfc2898DeriveBytes(credentialsHashBytes, digitalSignature.Salt, 1000);
            Buffer.BlockCopy(deriveBytes.GetBytes(16), 0, verifiedSignatureHash, 0, 16);

            // Matches only if the stored bytes are exactly these 16 bytes in the same order.
            return digitalSignature.Bytes.SequenceEqual(verifiedSignatureHash);
        }
    }
}
