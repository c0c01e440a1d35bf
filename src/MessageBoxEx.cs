using System.Windows.Forms;

namespace Evsalin
{
    /// <summary>
    /// Message box shown with an owner window, so it stays above that window even while the owner
    /// is TopMost.
    /// </summary>
    public static class MessageBoxEx
    {
        public static DialogResult Show(System.Windows.Forms.IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }
    }
}
