// The Outlook stand-in's entry point: loads the add-in beside it and feeds it the commands typed on standard input.
using System;
using System.IO;

namespace OutlookHost
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var user = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("QUABENOR_USER") ?? "alice@quabenor.example";
            var host = Host.Start(user, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Quabenor.Outlook.AddIn.dll"));
            string line;
            while (!host.Exited && (line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit") { host.Run(() => host.Execute("quit")); break; }
                host.Post(line);
            }
            if (!host.Exited) host.Run(() => host.Execute("quit"));
            Console.WriteLine("Outlook closed");
            return 0;
        }
    }
}
