/*
 * Bit flags combined by OR; for example, EncryptAndSend is 1|4|16 = 21, and ReEncrypt is 1|32 =
 * 33.
 */
using System;

namespace Evdetec.ED.Main.Models
{
    [Flags]
    public enum EncryptAdditionalAction
    {
        Encrypt = 1,
        Move = 2,

        Share = 4,
        InnerSend = 8,
        Send = 16,
        DeleteOriginalFile = 32,

        EncryptAndShare = Encrypt | Share,
        EncryptAndMove = Encrypt | Move,
        EncryptAndSend = Encrypt | Share | Send,
        ReEncrypt = Encrypt | DeleteOriginalFile
    }
}
