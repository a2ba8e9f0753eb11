// Does the browser page's part for DalbeVik where no browser runs: reads lines
// "Method arg1 arg2 ..." from standard input, calls that WebGuiService method with a callback that
// prints each message it is sent, and waits until the method disposes the callback before taking
// the next line. The last argument takes the rest of the line, so it may be JSON with spaces.
// One process keeps AppData between lines, as the window does.
using System;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using CefSharp;
using DalbeVik;
using DalbeVik.Services;

namespace WebGuiHost
{
    internal class PrintingCallback : IJavascriptCallback
    {
        public readonly ManualResetEventSlim Disposed = new ManualResetEventSlim();

        public Task ExecuteAsync(params object[] parms)
        {
            Console.WriteLine("<- " + (parms.Length > 0 ? parms[0] : ""));
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            Disposed.Set();
        }
    }

    internal static class Program
    {
        private static void Main()
        {
            App.ConfigureLogging();
            BriroRenService.RefreshAllAccessTokensAsync();
            Type type = typeof(App).Assembly.GetType("DalbeVik.Services.WebGuiService");
            object service = Activator.CreateInstance(type);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(new[] { ' ' }, 2);
                if (words[0].Length == 0 || words[0].StartsWith("#")) continue;
                if (Console.IsInputRedirected) Console.WriteLine("-> " + line.Trim());
                MethodInfo method = type.GetMethod(words[0]);
                if (method == null)
                {
                    Console.WriteLine("No method " + words[0]);
                    continue;
                }

                ParameterInfo[] parameters = method.GetParameters();
                bool hasCallback = parameters.Length > 0 && parameters[parameters.Length - 1].ParameterType == typeof(IJavascriptCallback);
                int count = parameters.Length - (hasCallback ? 1 : 0);
                string[] args = count == 0 || words.Length == 1 ? new string[0] : words[1].Split(new[] { ' ' }, count);
                if (args.Length != count)
                {
                    Console.WriteLine("Usage: " + method);
                    continue;
                }

                var values = new object[parameters.Length];
                for (int i = 0; i < count; i++)
                    values[i] = Convert.ChangeType(args[i], parameters[i].ParameterType, CultureInfo.InvariantCulture);
                var callback = new PrintingCallback();
                if (hasCallback) values[count] = callback;
                try
                {
                    method.Invoke(service, values);
                }
                catch (TargetInvocationException e)
                {
                    Console.WriteLine("Error: " + e.InnerException?.Message);
                    continue;
                }

                if (hasCallback) callback.Disposed.Wait();
            }
        }
    }
}
