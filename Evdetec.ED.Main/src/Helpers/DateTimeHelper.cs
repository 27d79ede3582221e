using System;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.Services.Contracts;

namespace Evdetec.ED.Main.Helpers
{
    /// <summary>
    /// The verified values take the server clock whenever the user is logged in and the server
    /// answers, so a local clock set back does not reach them; otherwise they fall back to the
    /// local clock.
    /// </summary>
    public class DateTimeHelper : IDateTimeHelper
    {
        private readonly IAccountService _accountService = ApplicationServicesProvider.Instance.Provider.AccountService;

        public DateTime GetLocalDateTime()
        {
            return DateTime.Now;
        }

        public DateTime GetServerDateTime()
        {
            return _accountService.GetServerTime();
        }

        public DateTime GetVerifyUTCDateTime()
        {
            return GetVerifyWithServerDateTime().ToUniversalTime();
        }

        public DateTime GetVerifyWithServerDateTime()
        {
            if (_accountService.IsLoggined())
            {
                try
                {
                    return GetServerDateTime();
                }
                catch (Exception)
                {
                    // The server does not answer: the local clock stands in.
                }
            }

            return GetLocalDateTime();
        }
    }
}
