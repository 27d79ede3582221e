using System;
using Evdetec.UIShared;
using Microsoft.Win32;
using Xunit;

namespace Evdetec.Tests.UIShared
{
    /// <summary>
    /// Runs against Mono's file-backed registry (under the HOME the test host started with) in a
    /// key of its own, removed afterwards.
    /// </summary>
    public class RegisterHelperTests : IDisposable
    {
        private readonly string _regKeyPath = @"Software\EvdetecTests-" + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(_regKeyPath, false);
        }

        [Fact]
        public void VerifiedHardwareKey_IsReadBackByAnotherHelperUntilCleared()
        {
            // The first start finds nothing stored and clears anyway.
            new RegisterHelper(_regKeyPath).ClearVerifiedHardwareKey();
            Assert.True(string.IsNullOrEmpty(new RegisterHelper(_regKeyPath).GetVerifiedHardwareKey()));

            new RegisterHelper(_regKeyPath).SetVerifiedHardwareKey("SN-0042");
            var checker = new RegisterHelper(_regKeyPath);
            Assert.Equal("SN-0042", checker.GetVerifiedHardwareKey());

            checker.ClearVerifiedHardwareKey();
            Assert.True(string.IsNullOrEmpty(new RegisterHelper(_regKeyPath).GetVerifiedHardwareKey()));
        }
    }
}
