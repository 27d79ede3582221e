/*
 * Immutable holder for signature bytes, their salt and a state, with a shortcut that tells whether
 * the state is Initialized.
 */
namespace Evdetec.ED.Main.Models
{
    public class DigitalSignature
    {
        public DigitalSignature(byte[] bytes, byte[] salt, DigitalState state)
        {
            Bytes = bytes;
            Salt = salt;
            State = state;
        }

        public DigitalState State { get; private set; }

        public byte[] Bytes { get; private set; }

        public byte[] Salt { get; private set; }

        public bool IsInitialized
        {
            get { return State == DigitalState.Initialized; }
        }
    }
}
