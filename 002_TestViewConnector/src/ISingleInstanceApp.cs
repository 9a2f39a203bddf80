/*
 * Declares one method taking a list of argument strings and returning a bool.
 */
using System.Collections.Generic;

namespace TestViewConnector
{
    public interface ISingleInstanceApp
    {
        bool SignalExternalCommandLineArgs(IList<string> args);
    }
}
