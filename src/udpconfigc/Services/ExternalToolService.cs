using System.Diagnostics;

namespace com.priroza.udpconfigc.Services
{
    /// <summary>
    /// Starts an external tool with fixed arguments, once: while the started process runs, it is
    /// not started again.
    /// </summary>
    public class ExternalToolService
    {
        private string arguments;
        private Process process;

        public ExternalToolService(string executable, string arguments)
        {
            Executable = executable;
            this.arguments = arguments;
        }

        public string Executable { get; set; }

        public void StartOrActivate()
        {
            if (process == null || process.HasExited)
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(Executable, arguments);
                startInfo.UseShellExecute = false;
                process = Process.Start(startInfo);
            }
        }
    }
}
