using System.Collections.Generic;
using System.Threading;
using log4net.Appender;
using log4net.Core;
using DalbeVik.DAO;
using DalbeVik.RestObjects;
using DalbeVik.ValueObjects;

namespace DalbeVik.Services
{
    /// <summary>
    /// Holds log lines in memory and sends them to BriroRen for the active merchant while no long
    /// task holds them back.
    /// </summary>
    public class InMemoryLog4NetAppender : AppenderSkeleton
    {
        private static readonly List<string> Lines = new List<string>();

        /// <summary>
        /// True in the flow of a send, so the lines that sending logs itself wait for the next
        /// send instead of starting one.
        /// </summary>
        private static readonly AsyncLocal<bool> Sending = new AsyncLocal<bool>();

        /// <summary>
        /// Set by long tasks (downloads, validation, import) while they run.
        /// </summary>
        public static bool DelayRunning { get; set; }

        protected override void Append(LoggingEvent loggingEvent)
        {
            // log4net calls Append for one event at a time.
            Lines.Add(RenderLoggingEvent(loggingEvent));
            if (DelayRunning || Sending.Value) return;

            var request = new QuickbooksLoggerRequest { LogMessages = new List<string>(Lines) };
            Lines.Clear();
            MerchantAccountVo account = MerchantDao.GetMerchantAccount(MerchantDao.GetActiveMerchant());
            if (account == null) return;
            Sending.Value = true;
            try
            {
                BriroRenService.GetServiceForAccount(account, MerchantDao.GetProxySettings().WebProxy).SendLogMessagesAsync(request);
            }
            finally
            {
                Sending.Value = false;
            }
        }
    }
}
