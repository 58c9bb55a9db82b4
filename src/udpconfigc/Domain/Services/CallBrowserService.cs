/*
 * Finds the call browser program inside a call recording installation located through the
 * registry, and sets it as the tool's executable. Construction throws FileNotFoundException when
 * no listed product is installed.
 */
using System.IO;

namespace com.priroza.udpconfigc.Domain.Services
{
    public class CallBrowserService : CallRecordingServiceBase
    {
        public CallBrowserService(string hostName, int port)
            : base(hostName, port)
        {
            string exe = FindExecutable();
            if (exe == null)
            {
                throw new FileNotFoundException("could not find any call browser exeutable");
            }
            Executable = exe;
        }

        private string FindExecutable()
        {
            string installationPath = GetCallRecordingInstallationPath();
            if (installationPath == null)
            {
                return null;
            }

            // Only the path is built here; whether the file exists at it is not checked.
            return Path.Combine(installationPath, "callBrowser.exe");
        }
    }
}
