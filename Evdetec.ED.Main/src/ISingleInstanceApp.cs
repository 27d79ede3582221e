/*
 * Receives external command-line arguments and returns a bool result.
 */
using System.Collections.Generic;

namespace Evdetec.ED.Main
{
    public interface ISingleInstanceApp
    {
        bool SignalExternalCommandLineArgs(IList<string> args);
    }
}
