/*
 * Runs the Evdetec.EmailSender entry point in this process with command-line arguments, then reads
 * what the MAPI library wrote to the file named by MAPI_OUTBOX. Each test gets its own temp folder
 * and outbox. The constructor saves the previous MAPI_OUTBOX, and Dispose restores it and deletes
 * the folder. The tests cover several recipients, a missing input file, a failing send and a
 * repeated option.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace Evdetec.Tests.EmailSender
{
    /// <summary>
    /// Tests that change process-wide state (environment variables, the default UI culture) run
    /// alone, after the parallel ones, so the Main tests never see their values.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class ProcessStateCollection
    {
        public const string Name = "Process state";
    }

    /// <summary>
    /// Runs Evdetec.EmailSender's Main in-process; the Simple MAPI stand-in (libmapi32.so beside the
    /// test assembly) writes each message it is handed to the file named by MAPI_OUTBOX.
    /// </summary>
    [Collection(ProcessStateCollection.Name)]
    public class EmailSenderTests : IDisposable
    {
        private readonly string _folder;
        private readonly string _outbox;
        private readonly string _previousOutbox;

        public EmailSenderTests()
        {
            _folder = Path.Combine(Path.GetTempPath(), "emailsender-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            _outbox = Path.Combine(_folder, "outbox.txt");
            _previousOutbox = Environment.GetEnvironmentVariable("MAPI_OUTBOX");
            // This is set before any test body runs, so every Run in this instance writes to this
            // test's own outbox.
            Environment.SetEnvironmentVariable("MAPI_OUTBOX", _outbox);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MAPI_OUTBOX", _previousOutbox);
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void SendsTheFileToEveryRecipientAndDeletesTheOriginal()
        {
            string file = NewFile("report.pdf.enc");

            // Both recipients are passed in one ';'-separated argument, and each must get its own
            // To line.
            int exitCode = Run("-i", file, "-u", "anna@example.com;ben@example.com", "--deleteOriginal");

            Assert.Equal(0, exitCode);
            string message = File.ReadAllText(_outbox);
            Assert.Contains("To: anna@example.com", message);
            Assert.Contains("To: ben@example.com", message);
            // The attachment line gives the full path, then the bare file name in parentheses.
            Assert.Contains("Attachment: " + file + " (report.pdf.enc)", message);
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void WithoutAnInputFileOrAFailedSendReturnsMinusOneAndDeletesNothing()
        {
            int exitCode = Run("-u", "anna@example.com");

            Assert.Equal(-1, exitCode);
            // Without an input file nothing is sent, so no outbox file appears.
            Assert.False(File.Exists(_outbox));

            string file = NewFile("report.pdf.enc");
            // The "missing" folder is never created, so the message cannot be written there and
            // the send fails.
            Environment.SetEnvironmentVariable("MAPI_OUTBOX", Path.Combine(_folder, "missing", "outbox.txt"));
            Assert.Equal(-1, Run("-i", file, "--deleteOriginal"));
            // A failed send keeps the file even though --deleteOriginal was given.
            Assert.True(File.Exists(file));
        }

        [Fact]
        public void RepeatedRecipientOptionKeepsTheFirst()
        {
            string file = NewFile("notes.txt.enc");

            // The second -u, given after -i, is ignored; the first recipient list wins.
            int exitCode = Run("-u", "anna@example.com", "-i", file, "-u", "carl@example.com");

            Assert.Equal(0, exitCode);
            string message = File.ReadAllText(_outbox);
            Assert.Contains("To: anna@example.com", message);
            Assert.DoesNotContain("carl@example.com", message);
            // Without --deleteOriginal the file stays where it was.
            Assert.True(File.Exists(file));
        }

        private string NewFile(string name)
        {
            string file = Path.Combine(_folder, name);
            File.WriteAllText(file, "encrypted content");
            return file;
        }

        private static int Run(params string[] args)
        {
            // EntryPoint is Main. Invoke takes the parameters as an object array, so the string
            // array is wrapped once more. The cast requires Main to return int.
            MethodInfo main = Assembly.Load("Evdetec.EmailSender").EntryPoint;
            return (int)main.Invoke(null, new object[] { args });
        }
    }
}
