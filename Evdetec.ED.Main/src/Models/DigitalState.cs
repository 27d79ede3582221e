/*
 * Flag set in which zero means none and bit one means initialized.
 */
using System;

namespace Evdetec.ED.Main.Models
{
    [Flags]
    public enum DigitalState
    {
        None = 0,
        Initialized = 1
    }
}
