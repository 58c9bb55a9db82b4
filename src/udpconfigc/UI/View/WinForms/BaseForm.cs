using System.Windows.Forms;

namespace com.priroza.udpconfigc.UI.View.WinForms {
    /// <summary>
    /// Base of the program's own top-level windows besides the main window.
    /// </summary>
    public class BaseForm : Form {
    }
}
