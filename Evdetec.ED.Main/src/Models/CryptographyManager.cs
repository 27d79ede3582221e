using Evdetec.ED.Main.Cryptography;

namespace Evdetec.ED.Main.Models
{
    /// <summary>
    /// Encrypts or decrypts one file with a key through the native AES library. An encrypted file
    /// is its 16-byte IV followed by the AES-128-CBC ciphertext, as DecryptionManager reads it.
    /// </summary>
    public class CryptographyManager
    {
        private readonly string _inputFileName;
        private readonly string _targetFileName;

        public CryptographyManager(string inputFileName, string targetFileName)
        {
            _inputFileName = inputFileName;
            _targetFileName = targetFileName;
        }

        /// <summary>
        /// Writes the plain file to the target, replacing it. False on a wrong key or a damaged
        /// file; the library then leaves no target behind.
        /// </summary>
        public bool Decrypt(Key key)
        {
            return Run(key, false);
        }

        /// <summary>
        /// Writes a newly generated IV and the ciphertext to the target, replacing it.
        /// </summary>
        public bool Encrypt(Key key)
        {
            return Run(key, true);
        }

        private bool Run(Key key, bool encrypt)
        {
            if (key == null || string.IsNullOrEmpty(key.HexKey))
            {
                return false;
            }

            var context = new CryptContext
            {
                AesKey = new byte[16],
                AesIV = new byte[16],
                AesLastBlock = new byte[16]
            };
            if (AESImport.alloc_crypt(ref context) < 0)
            {
                return false;
            }

            try
            {
                if (AESImport.init_crypt(ref context) < 0 || AESImport.keyfromhex(ref context, key.HexKey) < 0)
                {
                    return false;
                }

                // On encryption the IV is written at the start of the output; on decryption it is
                // read back from there.
                if (encrypt && AESImport.ivgenerate(ref context) < 0)
                {
                    return false;
                }

                context.IsEmembedIV = true;
                context.IsEncrypt = encrypt;
                context.IsDecrypt = !encrypt;
                context.InputFile = _inputFileName;
                context.OutputFile = _targetFileName;
                int result = encrypt ? AESImport.encrypt(ref context) : AESImport.decrypt(ref context);
                return result >= 0;
            }
            finally
            {
                AESImport.free_crypt(ref context);
            }
        }
    }
}
