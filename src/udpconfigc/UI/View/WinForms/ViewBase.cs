/*
 * Gives every view three modal dialogs, each owned by the view: a message box, an open-file dialog
 * and a password prompt. ShowMessageBox turns the program's own answer flags and icon kinds into
 * WinForms buttons, icon and default button, then turns the DialogResult back into an answer.
 * ShowPasswordDialog builds its form in code and reuses ShowMessageBox to report a refused
 * password. The read-only buttonSets table is the only shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using com.priroza.udpconfigc.UI.Model;

namespace com.priroza.udpconfigc.UI.View.WinForms {
    /// <summary>
    /// Base of every view: the standard dialogs, shown over the view.
    /// </summary>
    public class ViewBase : UserControl, IViewBase {

        /// <summary>
        /// The answer sets a message box offers, each with its buttons in the order shown.
        /// </summary>
        private static readonly KeyValuePair<MessageBoxButtons, MessageBoxAnswer[]>[] buttonSets = {
            new KeyValuePair<MessageBoxButtons, MessageBoxAnswer[]>(MessageBoxButtons.OK, new[] { MessageBoxAnswer.Ok }),
            new KeyValuePair<MessageBoxButtons, MessageBoxAnswer[]>(MessageBoxButtons.OKCancel, new[] { MessageBoxAnswer.Ok, MessageBoxAnswer.Cancel }),
            new KeyValuePair<MessageBoxButtons, MessageBoxAnswer[]>(MessageBoxButtons.YesNo, new[] { MessageBoxAnswer.Yes, MessageBoxAnswer.No }),
            new KeyValuePair<MessageBoxButtons, MessageBoxAnswer[]>(MessageBoxButtons.YesNoCancel, new[] { MessageBoxAnswer.Yes, MessageBoxAnswer.No, MessageBoxAnswer.Cancel }),
            new KeyValuePair<MessageBoxButtons, MessageBoxAnswer[]>(MessageBoxButtons.RetryCancel, new[] { MessageBoxAnswer.Retry, MessageBoxAnswer.Cancel }),
            new KeyValuePair<MessageBoxButtons, MessageBoxAnswer[]>(MessageBoxButtons.AbortRetryIgnore, new[] { MessageBoxAnswer.Abort, MessageBoxAnswer.Retry, MessageBoxAnswer.Ignore })
        };

        public MessageBoxAnswer ShowMessageBox(string title, string message, MessageBoxIconType icon, MessageBoxAnswer possibleAnswers, MessageBoxAnswer defaultAnswer) {
            // An answer combination without a matching button set gets a plain OK box.
            KeyValuePair<MessageBoxButtons, MessageBoxAnswer[]> buttonSet = buttonSets[0];
            // A set matches only when its answers OR together to exactly possibleAnswers, so flag
            // order does not matter. For example, Yes|No matches YesNo and Yes|No|Cancel matches
            // YesNoCancel, but one extra or missing flag matches nothing and the OK fallback
            // stays.
            foreach (KeyValuePair<MessageBoxButtons, MessageBoxAnswer[]> set in buttonSets) {
                if (set.Value.Aggregate((a, b) => a | b) == possibleAnswers) {
                    buttonSet = set;
                }
            }
            // Button1, Button2 and Button3 are 0x000, 0x100 and 0x200.
            int defaultButton = Math.Max(Array.IndexOf(buttonSet.Value, defaultAnswer), 0);

            MessageBoxIcon messageBoxIcon;
            // Any icon kind other than Question, Warning or Error, unknown values included, gets
            // the Information icon.
            switch (icon) {
                case MessageBoxIconType.Question: messageBoxIcon = MessageBoxIcon.Question; break;
                case MessageBoxIconType.Warning: messageBoxIcon = MessageBoxIcon.Warning; break;
                case MessageBoxIconType.Error: messageBoxIcon = MessageBoxIcon.Error; break;
                default: messageBoxIcon = MessageBoxIcon.Information; break;
            }

            // The position of defaultAnswer in the chosen set is shifted into the 0x100 steps of
            // MessageBoxDefaultButton. An answer that is not in the set gives index -1, which is
            // clamped to 0, so the first button becomes the default. Example: No in YesNoCancel is
            // index 1, and 1 << 8 = 0x100, the second button.
            switch (MessageBox.Show(this, message, title, buttonSet.Key, messageBoxIcon, (MessageBoxDefaultButton)(defaultButton << 8))) {
                // Any result not listed, OK included, comes back as Ok.
                case DialogResult.Cancel: return MessageBoxAnswer.Cancel;
                case DialogResult.Yes: return MessageBoxAnswer.Yes;
                case DialogResult.No: return MessageBoxAnswer.No;
                case DialogResult.Abort: return MessageBoxAnswer.Abort;
                case DialogResult.Retry: return MessageBoxAnswer.Retry;
                case DialogResult.Ignore: return MessageBoxAnswer.Ignore;
                default: return MessageBoxAnswer.Ok;
            }
        }

        /// <summary>
        /// Each filter becomes a description|pattern pair, and the pairs are joined with further
        /// bars, for example "Text|*.txt|All|*.*", so neither part may contain a bar. A null
        /// filters throws in Select. Cancelling returns String.Empty, not null.
        /// </summary>
        public string ShowFileDialog(string initialDirectory, IEnumerable<IFileNameFilter> filters) {
            using (OpenFileDialog dialog = new OpenFileDialog()) {
                dialog.InitialDirectory = initialDirectory;
                dialog.Filter = string.Join("|", filters.Select(filter => filter.Description + "|" + filter.Pattern));
                return dialog.ShowDialog(this) == DialogResult.OK ? dialog.FileName : String.Empty;
            }
        }

        /// <summary>
        /// OK hands the password to validate once the dialog has closed, so that the view does not
        /// save the state of controls that the open dialog disables; a refused password is told,
        /// and the user may try again or cancel.
        /// </summary>
        public string ShowPasswordDialog(string expectedPassword, PasswordValidateDelegate validate) {
            // Disposing the form also disposes every control added to it below, on both return
            // paths.
            using (Form dialog = new Form()) {
                TableLayoutPanel tableLayoutPanel = new TableLayoutPanel();
                Label labelPassword = new Label();
                TextBox textBoxPassword = new TextBox();
                FlowLayoutPanel flowLayoutPanelButtons = new FlowLayoutPanel();
                Button buttonOk = new Button();
                Button buttonCancel = new Button();

                labelPassword.AutoSize = true;
                labelPassword.Text = L.sOf("Please enter the device password:");
                textBoxPassword.Dock = DockStyle.Fill;
                textBoxPassword.Name = "textBoxPassword";
                textBoxPassword.UseSystemPasswordChar = true;
                // DialogResult on the buttons closes the modal form with that result without any
                // click handler, and AcceptButton and CancelButton bind Enter and Escape to them.
                buttonOk.DialogResult = DialogResult.OK;
                buttonOk.Name = "buttonOk";
                buttonOk.Text = L.sOf("OK");
                buttonCancel.DialogResult = DialogResult.Cancel;
                buttonCancel.Text = L.sOf("Cancel");
                flowLayoutPanelButtons.AutoSize = true;
                flowLayoutPanelButtons.Dock = DockStyle.Fill;
                // With right-to-left flow, the first control added sits rightmost, so Cancel ends
                // at the right edge and OK sits to its left.
                flowLayoutPanelButtons.FlowDirection = FlowDirection.RightToLeft;
                flowLayoutPanelButtons.Controls.Add(buttonCancel);
                flowLayoutPanelButtons.Controls.Add(buttonOk);
                tableLayoutPanel.AutoSize = true;
                tableLayoutPanel.ColumnCount = 1;
                tableLayoutPanel.Dock = DockStyle.Fill;
                tableLayoutPanel.Padding = new Padding(6);
                tableLayoutPanel.Controls.Add(labelPassword, 0, 0);
                tableLayoutPanel.Controls.Add(textBoxPassword, 0, 1);
                tableLayoutPanel.Controls.Add(flowLayoutPanelButtons, 0, 2);

                dialog.AcceptButton = buttonOk;
                dialog.AutoSize = true;
                dialog.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                dialog.CancelButton = buttonCancel;
                dialog.Controls.Add(tableLayoutPanel);
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.MaximizeBox = false;
                dialog.MinimizeBox = false;
                dialog.Name = "PasswordDialog";
                dialog.ShowInTaskbar = false;
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.Text = L.sOf("Password");

                // The same undisposed form is shown again after each refused try, keeping the
                // typed text. Cancel, Escape or the close box ends the loop.
                while (dialog.ShowDialog(this) == DialogResult.OK) {
                    // A null validate accepts any text, an empty one too; expectedPassword is only
                    // handed on to validate.
                    if (validate == null || validate(textBoxPassword.Text, expectedPassword)) {
                        return textBoxPassword.Text;
                    }
                    // The error box is owned by the view, because the dialog is hidden between
                    // tries.
                    ShowMessageBox(L.sOf("Error"), L.sOf("The password is not correct."), MessageBoxIconType.Error, MessageBoxAnswer.Ok, MessageBoxAnswer.Ok);
                    // The old text is selected and focused, so the next try overwrites it straight
                    // away.
                    textBoxPassword.SelectAll();
                    dialog.ActiveControl = textBoxPassword;
                }
                // Cancelling gives String.Empty.
                return String.Empty;
            }
        }
    }
}
