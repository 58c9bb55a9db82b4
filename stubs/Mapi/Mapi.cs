// Stand-in for the Simple MAPI mail client wrapper (com.priroza.Mapi). No mail client exists here,
// so each sent message is written to a folder in an outbox directory instead.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace com.priroza
{
    /// <summary>
    /// Collects recipients and attachments and "sends" a message by writing it to the outbox:
    /// the folder named by MAPI_OUTBOX, or "mapi-outbox" under the application data folder.
    /// </summary>
    public class Mapi
    {
        private class Recipient
        {
            public string name;
            public string address;
            public bool cc;
        }

        private static int counter;

        private readonly List<Recipient> recipients = new List<Recipient>();
        private readonly List<MailAttach> attachments = new List<MailAttach>();
        private bool loggedOn;

        /// <summary>The folder messages are written to.</summary>
        private static string OutboxPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("MAPI_OUTBOX");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "mapi-outbox");
                return path;
            }
        }

        /// <summary>Starts a session; succeeds when the outbox folder exists or can be created.</summary>
        public bool Logon(IntPtr hwnd)
        {
            try
            {
                Directory.CreateDirectory(OutboxPath);
                loggedOn = true;
            }
            catch (Exception)
            {
                loggedOn = false;
            }
            return loggedOn;
        }

        /// <summary>Adds a To or Cc recipient; a null address means the name is the address.</summary>
        public bool AddRecip(string name, string address, bool cc)
        {
            if (string.IsNullOrEmpty(name) && string.IsNullOrEmpty(address))
                return false;
            Recipient recipient = new Recipient();
            recipient.name = name;
            recipient.address = address;
            recipient.cc = cc;
            recipients.Add(recipient);
            return true;
        }

        /// <summary>Adds a file to attach; the file is read when the message is sent.</summary>
        public bool Attach(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            MailAttach attach = new MailAttach();
            attach.position = -1;
            attach.path = path;
            attach.name = Path.GetFileName(path);
            attachments.Add(attach);
            return true;
        }

        /// <summary>
        /// Writes the message into a new outbox subfolder as message.txt plus copies of the attached
        /// files. Returns false on any failure. Recipients and attachments are cleared afterwards.
        /// </summary>
        public bool Send(string subject, string text)
        {
            string folder = null;
            try
            {
                if (recipients.Count == 0)
                    return false;
                string outbox = OutboxPath;
                Directory.CreateDirectory(outbox);
                int number = System.Threading.Interlocked.Increment(ref counter);
                string name = DateTime.Now.ToString("yyyyMMdd-HHmmss-fff", CultureInfo.InvariantCulture)
                    + "-" + number.ToString(CultureInfo.InvariantCulture) + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
                folder = Path.Combine(outbox, name);
                Directory.CreateDirectory(folder);

                StringBuilder message = new StringBuilder();
                foreach (Recipient recipient in recipients)
                {
                    message.Append(recipient.cc ? "Cc: " : "To: ").AppendLine(FormatRecipient(recipient));
                }
                message.Append("Subject: ").AppendLine(subject ?? string.Empty);
                foreach (MailAttach attach in attachments)
                {
                    message.Append("Attachment: ").AppendLine(attach.name);
                }
                message.AppendLine();
                message.AppendLine(text ?? string.Empty);

                foreach (MailAttach attach in attachments)
                {
                    File.Copy(attach.path, Path.Combine(folder, attach.name), true);
                }
                File.WriteAllText(Path.Combine(folder, "message.txt"), message.ToString(), Encoding.UTF8);
                return true;
            }
            catch (Exception)
            {
                // A half-written message is removed so the outbox holds only complete messages.
                try
                {
                    if (folder != null && Directory.Exists(folder))
                        Directory.Delete(folder, true);
                }
                catch (Exception)
                {
                }
                return false;
            }
            finally
            {
                recipients.Clear();
                attachments.Clear();
            }
        }

        /// <summary>Ends the session and drops any unsent recipients and attachments.</summary>
        public void Logoff()
        {
            recipients.Clear();
            attachments.Clear();
            loggedOn = false;
        }

        private static string FormatRecipient(Recipient recipient)
        {
            if (string.IsNullOrEmpty(recipient.address))
                return recipient.name;
            if (string.IsNullOrEmpty(recipient.name) || recipient.name == recipient.address)
                return recipient.address;
            return recipient.name + " <" + recipient.address + ">";
        }
    }
}
