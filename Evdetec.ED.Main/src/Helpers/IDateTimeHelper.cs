/*
 * Supplies local, server and two verified date-time readings behind one interface.
 */
using System;
namespace Evdetec.ED.Main.Helpers
{
    public interface IDateTimeHelper
    {
        DateTime GetLocalDateTime();

        DateTime GetServerDateTime();

        DateTime GetVerifyUTCDateTime();

        DateTime GetVerifyWithServerDateTime();
    }
}
