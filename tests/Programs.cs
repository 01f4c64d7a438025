/*
 * Finds the built programs once, gives each test a fresh temporary directory, launches a program
 * under mono with its output drained, and sends one-line commands over TCP. Run and the
 * continuous-mode tests both go through Start, and the retrying Command wraps the single-shot one
 * to wait for a port that is not yet open.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;

namespace Dilatometer.Tests
{
    /// <summary>
    /// Runs the suite's programs from out/Dilatometer/System as the server does, and talks to them
    /// the way its socket client does: one connection per command, closed with a reset.
    /// </summary>
    static class Programs
    {
        public static readonly string SystemDir = FindSystemDir();

        /// <summary>
        /// Walks up from the test binaries' directory to the first ancestor holding
        /// out/Dilatometer/System; if there is none, Parent eventually gives null and the loop
        /// throws.
        /// </summary>
        static string FindSystemDir()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "out", "Dilatometer", "System")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, "out", "Dilatometer", "System");
        }

        public static string NewWorkDir()
        {
            // A GUID in "N" form, 32 hex digits, keeps repeated runs and parallel tests in
            // separate directories.
            var dir = Path.Combine(Path.GetTempPath(), "dil-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static Process Start(string exe, string args, string workDir, string locale = null)
        {
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(SystemDir, exe) + "\" " + args)
            {
                WorkingDirectory = workDir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true
            };
            // Mono maps path case and separators, so Windows-style file names used by the programs
            // resolve.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            // Each run gets its own simulated instrument (stubs/QDInstrument keeps its state there).
            info.EnvironmentVariables["QDINSTRUMENT_STATE"] = Path.Combine(workDir, "QDInstrument.state");
            // LC_ALL overrides every locale category, number formatting included, for the child
            // only.
            if (locale != null) info.EnvironmentVariables["LC_ALL"] = locale;
            var process = Process.Start(info);
            // Both streams are read and discarded asynchronously, so a chatty program does not
            // stall on a full pipe.
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        /// <summary>Runs a program to its end (at most a minute) and returns its exit code.</summary>
        public static int Run(string exe, string args, string workDir)
        {
            using (var process = Start(exe, args, workDir))
            {
                if (!process.WaitForExit(60000))
                {
                    process.Kill();
                    throw new TimeoutException(exe + " did not finish");
                }
                return process.ExitCode;
            }
        }

        public static string Command(int port, string command)
        {
            using (var client = new TcpClient("127.0.0.1", port))
            {
                // A zero linger time makes Dispose abort the connection with a reset rather than a
                // graceful close.
                client.LingerState = new LingerOption(true, 0);
                var stream = client.GetStream();
                // A program that never answers makes ReadLine fail with an IOException after 5 s
                // instead of hanging.
                stream.ReadTimeout = 5000;
                var writer = new StreamWriter(stream) { AutoFlush = true };
                writer.WriteLine(command);
                // Only the first reply line is returned.
                return new StreamReader(stream).ReadLine();
            }
        }

        public static string Command(int port, string command, int tries)
        {
            // Refused connections are retried every 500 ms. On the last try the filter is false
            // and the SocketException escapes, so 20 tries wait about 10 s. A read timeout is not
            // retried.
            for (var i = 1; ; i++)
            {
                try { return Command(port, command); }
                catch (SocketException) when (i < tries) { System.Threading.Thread.Sleep(500); }
            }
        }
    }
}
