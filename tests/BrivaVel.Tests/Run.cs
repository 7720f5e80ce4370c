using System.IO;
using System.Text;
using System.Threading;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrivaVel.Tests
{
    // The phone with its portal in a fresh data folder; reads what the screen and the portal print.
    public sealed class Run : TextWriter
    {
        private readonly StringBuilder screen = new StringBuilder();

        public Run(params string[] args)
        {
            System.Console.SetOut(this);
            Phone = Phone.Start(args, Path.Combine(Dir, "phone"));
        }

        public string Dir { get; } = Directory.CreateTempSubdirectory().FullName;

        public Phone Phone { get; }

        public string Url => Phone.Url;

        public string Start => $"page: {Url}?isapp=android&cversion=1.0&cbuild=1";

        public string Screen
        {
            get { lock (screen) return screen.ToString(); }
        }

        public override Encoding Encoding => Encoding.UTF8;

        public override void Write(char value)
        {
            lock (screen) screen.Append(value);
        }

        // Does the commands ("URL/" stands for the portal) and returns what they printed.
        public string Do(params string[] lines)
        {
            var from = Screen.Length;
            foreach (var line in lines)
            {
                Phone.Do(line.Replace("URL/", Url));
            }
            return Screen.Substring(from);
        }

        public void Wait(string text)
        {
            for (var i = 0; i < 100 && !Screen.Contains(text); i++)
            {
                Thread.Sleep(100);
            }
            Assert.Contains(text, Screen);
        }

        public string File(string name, string text)
        {
            var path = Path.Combine(Dir, name);
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        protected override void Dispose(bool disposing)
        {
            Phone.Dispose();
        }
    }
}
