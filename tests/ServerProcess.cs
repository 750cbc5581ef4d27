using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace Pelvavik.AppServer.cOne.Tests
{
    /// <summary>
    /// Runs a program of a copy of the built bin/ folder as a user would, and collects what it prints.
    /// </summary>
    public sealed class ServerProcess : IDisposable
    {
        private readonly Process process;
        private readonly StringBuilder output = new StringBuilder();

        /// <summary>A new folder holding the files of bin/ and of the given folders, in that order.</summary>
        public static string CopyOfBin(params string[] extraFolders)
        {
            string tests = Path.GetDirectoryName(typeof(ServerProcess).Assembly.Location);
            string target = Path.Combine(Path.GetTempPath(), "cOne-" + Path.GetRandomFileName());
            Directory.CreateDirectory(target);
            foreach (string folder in new[] { "../../bin" }.Concat(extraFolders))
            {
                foreach (string file in Directory.GetFiles(Path.Combine(tests, folder)))
                {
                    File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
                }
            }
            return target;
        }

        public ServerProcess(string folder, string program, string arguments)
        {
            process = new Process
            {
                StartInfo = new ProcessStartInfo(program, arguments)
                {
                    WorkingDirectory = folder,
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                }
            };
            process.OutputDataReceived += (sender, e) => Append(e.Data);
            process.ErrorDataReceived += (sender, e) => Append(e.Data);
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        public int Id
        {
            get { return process.Id; }
        }

        public string Output
        {
            get { lock (output) { return output.ToString(); } }
        }

        private void Append(string line)
        {
            lock (output)
            {
                output.AppendLine(line);
            }
        }

        /// <summary>Waits until the program has printed the text; false if it ends or the time runs out first.</summary>
        public bool WaitFor(string text, int seconds = 60)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!Output.Contains(text) && !process.HasExited && DateTime.Now < end)
            {
                Thread.Sleep(100);
            }
            if (process.HasExited)
            {
                // Without a time-out, WaitForExit also waits for the last lines the program printed.
                process.WaitForExit();
            }
            return Output.Contains(text);
        }

        public void PressEnter()
        {
            process.StandardInput.WriteLine();
        }

        public bool WaitForExit(int seconds = 30)
        {
            if (!process.WaitForExit(seconds * 1000))
            {
                return false;
            }
            process.WaitForExit();
            return true;
        }

        public int ExitCode
        {
            get { return process.ExitCode; }
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.Kill();
            }
            process.WaitForExit();
            process.Dispose();
        }
    }
}
