using System;
using System.IO;
using System.Threading;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrivaVel.Tests
{
    // The phone and its portal in a fresh data folder holding a.txt and b.png, the portal holding a.txt too; ToString is what they printed.
    public sealed class Run : IDisposable
    {
        private readonly StringWriter screen = new StringWriter();
        private readonly TextWriter writer;
        public readonly string Dir = Directory.CreateTempSubdirectory().FullName;
        public readonly Phone Phone;

        public Run(params string[] args)
        {
            Directory.CreateDirectory(Dir + "/phone-portal");
            File.WriteAllText(Dir + "/phone-portal/a.txt", "alpha");
            File.Copy(Dir + "/phone-portal/a.txt", Dir + "/a.txt");
            File.WriteAllText(Dir + "/b.png", "png");
            Console.SetOut(writer = TextWriter.Synchronized(screen));
            Phone = Phone.Start(args, Dir + "/phone");
        }

        public override string ToString()
        {
            lock (writer) return screen.ToString();
        }

        // Does the commands (URL/: the portal, DIR/: the folder) and waits until what they print holds the parts in that order ("text$": at the end, "!text": nowhere, "=text": all of it).
        public void Do(string parts, params string[] lines)
        {
            var from = ToString().Length;
            foreach (var line in lines)
            {
                Phone.Do(line.Replace("URL/", Phone.Url).Replace("DIR/", Dir + "/"));
            }
            for (var i = 0; i < 50 && !Holds(ToString().Substring(from), parts); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(Holds(ToString().Substring(from), parts), ToString().Substring(from));
        }

        private static bool Holds(string shown, string parts)
        {
            var at = 0;
            foreach (var part in parts.Split('|'))
            {
                var text = part.Trim('!', '=', '$');
                var found = part.StartsWith('!') ? (shown.Contains(text) ? -1 : at)
                    : part.StartsWith('=') ? (shown == text ? 0 : -1)
                    : part.EndsWith('$') ? (shown.EndsWith(text) ? shown.Length - text.Length : -1)
                    : shown.IndexOf(text, at);
                if (found < at)
                {
                    return false;
                }
                at = part.StartsWith('!') ? at : found + text.Length;
            }
            return true;
        }

        public void Dispose() => Phone.Dispose();
    }
}
