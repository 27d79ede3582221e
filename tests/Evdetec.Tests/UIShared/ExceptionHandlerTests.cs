/*
 * Checks that ExceptionHandler, given a failed task's AggregateException, shows the replaced text
 * of the inner exception as one error dialog. The test wires a dictionary-backed message replacer
 * and a fake message box into the handler, then reads back what was shown.
 */
using System;
using System.Collections.Generic;
using Evdetec.UIShared;
using Evdetec.UIShared.ErrorHandling;
using Xunit;

namespace Evdetec.Tests.UIShared
{
    public class ExceptionHandlerTests
    {
        private readonly RecordingMessageBoxService _messageBox = new RecordingMessageBoxService();
        private readonly ExceptionHandler _handler;

        public ExceptionHandlerTests()
        {
            // The key must equal the inner exception's message exactly, since the dictionary uses
            // the default case-sensitive string comparison.
            var replacer = new TableReplacer { { "connection refused", "The server cannot be reached." } };
            _handler = new ExceptionHandler(replacer, _messageBox);
        }

        [Fact]
        public void Handle_ShowsTheReplacedMessageOfTheFailedTask()
        {
            _handler.Handle(new AggregateException(new InvalidOperationException("connection refused")));

            // Comparing the whole sequence requires exactly one error, holding the inner
            // exception's replaced text.
            Assert.Equal(new[] { "The server cannot be reached." }, _messageBox.Errors);
        }

        private class TableReplacer : Dictionary<string, string>, IErrorMessageReplacer
        {
            public string GetMessage(string originalMessage)
            {
                string message;
                // Messages without an entry come back unchanged rather than null.
                return TryGetValue(originalMessage, out message) ? message : originalMessage;
            }
        }

        private class RecordingMessageBoxService : IMessageBoxService
        {
            /// <summary>
            /// Errors are kept in the order ShowError was called.
            /// </summary>
            public readonly List<string> Errors = new List<string>();

            public void ShowError(string message)
            {
                Errors.Add(message);
            }

            public void ShowInformation(string message)
            {
                // Throwing here and in the other dialog methods makes any non-error dialog fail
                // the test.
                throw new NotSupportedException(message);
            }

            public void ShowInfoWindow(string message)
            {
                throw new NotSupportedException(message);
            }

            public CustomDialogResults ShowOkCancel(string message, CustomDialogIcons icon)
            {
                throw new NotSupportedException(message);
            }

            public CustomDialogResults ShowYesNo(string message, CustomDialogIcons icon)
            {
                throw new NotSupportedException(message);
            }

            public CustomDialogResults ShowYesNoCancel(string message, CustomDialogIcons icon)
            {
                throw new NotSupportedException(message);
            }
        }
    }
}
