/*
 * Swaps known error messages for registered replacement text; any message without a registration
 * is returned unchanged.
 */
using System;
using System.Collections.Generic;

namespace Evdetec.ED.Main.Helpers
{
    using Evdetec.UIShared.ErrorHandling;

    public class ErrorMessageReplacer : IErrorMessageReplacer
    {
        private readonly Dictionary<string, string> _messages = new Dictionary<string, string>();

        #region IErrorMessageReplacer Members

        public string GetMessage(string originalMessage)
        {
            if (originalMessage == null)
            {
                // A null message is rejected at once, even though the dictionary could never hold
                // a null key.
                throw new ArgumentNullException("originalMessage");
            }

            string message;
            if (!_messages.TryGetValue(originalMessage, out message))
            {
                return originalMessage;
            }

            return message;
        }

        #endregion

        public void Register(string originalMessage, string newMessage)
        {
            // The indexer overwrites, so registering the same original message again replaces its
            // text instead of throwing.
            _messages[originalMessage] = newMessage;
        }
    }
}
