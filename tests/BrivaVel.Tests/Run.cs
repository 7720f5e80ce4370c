using System;
using System.IO;
using System.Text;
using System.Threading;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrivaVel.Tests
{
    // The phone and its portal in a fresh data folder; ToString is what the screen and the portal printed.
    public sealed class Run : TextWriter
    {
        private readonly StringBuilder screen = new StringBuilder();
        public readonly string Dir = Directory.CreateTempSubdirectory().FullName;
        public readonly Phone Phone;

        public Run(params string[] args)
        {
            Console.SetOut(this);
            Phone = Phone.Start(args, Dir + "/phone");
        }

        public string Start => $"page: {Phone.Url}?isapp=android&cversion=1.0&cbuild=1";

        public override Encoding Encoding => Encoding.UTF8;

        public override void Write(char value)
        {
            lock (screen) screen.Append(value);
        }

        public override string ToString()
        {
            lock (screen) return screen.ToString();
        }

        // Does the commands, "URL/" standing for the portal, and returns what they printed.
        public string Do(params string[] lines)
        {
            var from = ToString().Length;
            foreach (var line in lines)
            {
                Phone.Do(line.Replace("URL/", Phone.Url));
            }
            return ToString().Substring(from);
        }

        public void Wait(string text)
        {
            for (var i = 0; i < 100 && !ToString().Contains(text); i++)
            {
                Thread.Sleep(100);
            }
            Assert.Contains(text, ToString());
        }

        public string File(string name, string text)
        {
            System.IO.File.WriteAllText(Dir + "/" + name, text);
            return Dir + "/" + name;
        }

        protected override void Dispose(bool disposing) => Phone.Dispose();
    }
}
