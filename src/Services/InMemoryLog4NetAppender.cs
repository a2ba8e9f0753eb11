using System;
using log4net.Appender;
using log4net.Core;

namespace DalbeVik.Services
{
    /// <summary>
    /// Holds log lines in memory and sends them to BriroRen for the active merchant while no long
    /// task holds them back.
    /// </summary>
    public class InMemoryLog4NetAppender : AppenderSkeleton
    {
        /// <summary>
        /// Set by long tasks (downloads, validation, import) while they run.
        /// </summary>
        public static bool DelayRunning { get; set; }

        protected override void Append(LoggingEvent loggingEvent)
        {
            throw new NotImplementedException("The BriroRen side (issue 3)");
        }
    }
}
