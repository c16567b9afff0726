// Stand-in for Enterprise Library's Logging block (Microsoft.Practices.EnterpriseLibrary.Logging),
// which no package registry here serves: it writes each message to System.Diagnostics.Trace.
using System.Diagnostics;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    /// <summary>
    /// Writes log messages.
    /// </summary>
    public static class Logger
    {
        public static void Write(string message)
        {
            Trace.WriteLine(message);
        }
    }
}
