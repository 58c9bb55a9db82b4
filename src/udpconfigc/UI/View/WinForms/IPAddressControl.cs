/*
 * Four-field dotted-quad entry for IPv4 addresses built on FlexFieldControl. It converts between
 * the field values and IPAddress bytes, and clears the fields for anything that is not IPv4.
 */
using FlexFieldControlLib;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;

namespace com.priroza.udpconfigc.UI.View.WinForms
{
    class IPAddressControl : FlexFieldControl
    {
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IPAddress IPAddress
        {
            get
            {
                // Four field values give four bytes, which IPAddress reads as an IPv4 address.
                return new IPAddress(GetAddressBytes());
            }

            set
            {
                base.Clear();
                // Null or non-IPv4 values leave every field empty.
                if (value == null || value.AddressFamily != AddressFamily.InterNetwork)
                    return;
                SetAddressBytes(value.GetAddressBytes());
            }
        }

        public byte[] GetAddressBytes()
        {
            byte[] bytes = new byte[base.FieldCount];
            for (int i = 0; i < base.FieldCount; i++)
            {
                bytes[i] = (byte)base.GetValue(i);
            }
            return bytes;
        }

        public void SetAddressBytes(byte[] bytes)
        {
            base.Clear();
            if (bytes == null)
                return;

            // Copies at most FieldCount bytes. A 16-byte IPv6 array would fill only the first four
            // fields.
            for (int i = Math.Min(base.FieldCount, bytes.Length), j = 0; j < i; j++)
            {
                base.SetFieldText(j, bytes[j].ToString(CultureInfo.InvariantCulture));
            }
        }

        public IPAddressControl()
        {
            base.FieldCount = 4;
            base.SetSeparatorText(".");
            base.SetSeparatorText(0, string.Empty);
            base.SetSeparatorText(base.FieldCount, string.Empty);
            base.SetRange(0, 255);
            // Both period keys hand focus on to the next field.
            var cedeFocusKeyEvent = new KeyEventArgs(Keys.OemPeriod);
            base.AddCedeFocusKey(cedeFocusKeyEvent);
            cedeFocusKeyEvent = new KeyEventArgs(Keys.Decimal);
            base.AddCedeFocusKey(cedeFocusKeyEvent);

            base.Size = base.MinimumSize;
        }
    }
}
