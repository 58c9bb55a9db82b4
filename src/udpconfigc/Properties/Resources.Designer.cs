namespace com.priroza.udpconfigc.Properties
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// The images of Resources.resx: blank placeholders until the program's art is added.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("com.priroza.udpconfigc.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static Bitmap network_32x32_neutral
        {
            get { return (Bitmap)ResourceManager.GetObject("network_32x32_neutral"); }
        }

        internal static Bitmap network_32x32_idle
        {
            get { return (Bitmap)ResourceManager.GetObject("network_32x32_idle"); }
        }

        internal static Bitmap network_32x32_starting
        {
            get { return (Bitmap)ResourceManager.GetObject("network_32x32_starting"); }
        }

        internal static Bitmap network_32x32_failure
        {
            get { return (Bitmap)ResourceManager.GetObject("network_32x32_failure"); }
        }

        internal static Bitmap network_settings_32x32_neutral
        {
            get { return (Bitmap)ResourceManager.GetObject("network_settings_32x32_neutral"); }
        }

        internal static Bitmap network_settings_32x32_idle
        {
            get { return (Bitmap)ResourceManager.GetObject("network_settings_32x32_idle"); }
        }

        internal static Bitmap network_settings_32x32_starting
        {
            get { return (Bitmap)ResourceManager.GetObject("network_settings_32x32_starting"); }
        }

        internal static Bitmap network_settings_32x32_failure
        {
            get { return (Bitmap)ResourceManager.GetObject("network_settings_32x32_failure"); }
        }

        internal static Bitmap system_management_32x32_neutral
        {
            get { return (Bitmap)ResourceManager.GetObject("system_management_32x32_neutral"); }
        }

        internal static Bitmap system_management_32x32_idle
        {
            get { return (Bitmap)ResourceManager.GetObject("system_management_32x32_idle"); }
        }

        internal static Bitmap system_management_32x32_starting
        {
            get { return (Bitmap)ResourceManager.GetObject("system_management_32x32_starting"); }
        }

        internal static Bitmap system_management_32x32_failure
        {
            get { return (Bitmap)ResourceManager.GetObject("system_management_32x32_failure"); }
        }

        internal static Bitmap call_recording_32x32_neutral
        {
            get { return (Bitmap)ResourceManager.GetObject("call_recording_32x32_neutral"); }
        }

        internal static Bitmap call_recording_32x32_idle
        {
            get { return (Bitmap)ResourceManager.GetObject("call_recording_32x32_idle"); }
        }

        internal static Bitmap call_recording_32x32_starting
        {
            get { return (Bitmap)ResourceManager.GetObject("call_recording_32x32_starting"); }
        }

        internal static Bitmap call_recording_32x32_failure
        {
            get { return (Bitmap)ResourceManager.GetObject("call_recording_32x32_failure"); }
        }

        internal static Bitmap previous_32x32
        {
            get { return (Bitmap)ResourceManager.GetObject("previous_32x32"); }
        }

        internal static Bitmap next_32x32
        {
            get { return (Bitmap)ResourceManager.GetObject("next_32x32"); }
        }

        internal static Bitmap document_save_32x32
        {
            get { return (Bitmap)ResourceManager.GetObject("document_save_32x32"); }
        }

        internal static Bitmap mail_send_32x32
        {
            get { return (Bitmap)ResourceManager.GetObject("mail_send_32x32"); }
        }

        internal static Bitmap control_chars_32x32
        {
            get { return (Bitmap)ResourceManager.GetObject("control_chars_32x32"); }
        }
    }
}
