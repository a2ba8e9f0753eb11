using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CefSharp;
using NUnit.Framework;

namespace DalbeVik
{
    /// <summary>
    /// Plays the page's part for a bound WebGuiService method: records every message the method
    /// sends and waits until the method disposes the callback, as the page's script would.
    /// </summary>
    internal class RecordingCallback : IJavascriptCallback
    {
        private readonly List<string> _messages = new List<string>();
        private readonly ManualResetEventSlim _disposed = new ManualResetEventSlim();

        public Task ExecuteAsync(params object[] parms)
        {
            lock (_messages) _messages.Add(parms.Length > 0 ? parms[0]?.ToString() : null);
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            _disposed.Set();
        }

        /// <summary>
        /// Calls the method with a new callback and answers every message it sent.
        /// </summary>
        public static List<string> Run(Action<IJavascriptCallback> call, int seconds = 60)
        {
            var callback = new RecordingCallback();
            call(callback);
            Assert.True(callback._disposed.Wait(TimeSpan.FromSeconds(seconds)), "the method never finished");
            lock (callback._messages) return new List<string>(callback._messages);
        }
    }
}
