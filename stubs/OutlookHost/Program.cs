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
            host.Closed += () =>
            {
                Console.WriteLine("Outlook closed");
                Environment.Exit(0);
            };
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit") host.Post(line);
            host.Run(() => host.Execute("quit"));
            return 0;
        }
    }
}
