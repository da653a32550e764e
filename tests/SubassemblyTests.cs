/*
 * Tests copy the host, the subassembly and the proxy template into a fresh temporary folder and
 * run the host there under mono, once or several times. They then check the host's exit code, its
 * printed output and the proxy DLL it leaves behind in that folder.
 */
namespace Subassembly.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading.Tasks;
    using Xunit;

    // The static constructor runs once a process: each test starts the host in a fresh folder of its own.
    public class SubassemblyTests
    {
        /// <summary>
        /// Each forwarded call should print its name directly followed by this text, so the leading
        /// space separates the two, as in "Draw" + Values.
        /// </summary>
        private const string Values = " CH_DE_Randstein_mit_Schalenstein_wasserfuehrend_fuer_Zufahrt_V2020 cc7531b8fc0847f8a59e978e55130d45 13.0.613.0";

        private static string Install()
        {
            // The "N" format gives 32 hex digits without hyphens, so each test gets an empty
            // folder of its own.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (string file in new string[] { "Civil3D.exe", "Subassembly.dll", "ProxyDllTemplate.tpl" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(dir, file));
            }
            return dir;
        }

        private static string Start(string dir, int expectedExitCode = 0)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "Civil3D.exe")
            {
                WorkingDirectory = dir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process host = Process.Start(start))
            {
                // Reading standard error in the background while standard output is read to the
                // end keeps either pipe from filling up and blocking the host.
                Task<string> errors = host.StandardError.ReadToEndAsync();
                string output = host.StandardOutput.ReadToEnd() + errors.Result;
                host.WaitForExit();
                // The host's combined output becomes the failure message, so a wrong exit code
                // shows what the host printed.
                Assert.True(expectedExitCode == host.ExitCode, output);
                return output;
            }
        }

        [Fact]
        public void FirstStartCompilesTheProxyAndForwardsTheFourCalls()
        {
            string dir = Install();
            string output = Start(dir);
            Assert.True(File.Exists(Path.Combine(dir, "cc7531b8fc0847f8a59e978e55130d45_Proxy.dll")));
            foreach (string call in new string[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" })
            {
                Assert.Contains(call + Values + Environment.NewLine, output);
            }
        }

        [Fact]
        public void ProxyIsCompiledAgainOnlyWhenTheTemplateIsNewer()
        {
            string dir = Install();
            Start(dir);
            string template = Path.Combine(dir, "ProxyDllTemplate.tpl");
            // A proxy built from this edited template prints "Redrawn" instead of "Draw", which
            // shows whether a start compiled the proxy again.
            File.WriteAllText(template, File.ReadAllText(template).Replace("Say(\"Draw\")", "Say(\"Redrawn\")"));
            DateTime dllTime = File.GetLastWriteTime(Path.Combine(dir, "cc7531b8fc0847f8a59e978e55130d45_Proxy.dll"));

            // With the template an hour older than the DLL, the existing proxy is kept and still
            // prints "Draw".
            File.SetLastWriteTime(template, dllTime.AddHours(-1));
            Assert.Contains("Draw" + Values, Start(dir));

            File.SetLastWriteTime(template, dllTime.AddHours(1));
            Assert.Contains("Redrawn" + Values, Start(dir));

            // With no template left, the host still runs the proxy it already has.
            File.Delete(template);
            Assert.Contains("Redrawn" + Values, Start(dir));
        }

        [Fact]
        public void TemplateThatDoesNotCompileFailsTheStart()
        {
            string dir = Install();
            File.WriteAllText(Path.Combine(dir, "ProxyDllTemplate.tpl"), "not C#");
            Assert.Contains("Failed to compile assembly from source!", Start(dir, 1));
        }
    }
}
