using System;
using System.Windows.Forms;

namespace Evsalin
{
    /// <summary>
    /// The library's example: with an argument it prints that text's hash; with none it opens the
    /// settings dialog over a plain parent window and ends when the dialog closes.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                Console.WriteLine(Util.ComputeSha256Hash(args[0]));
                return;
            }

            System.Windows.Forms.Form parent = new System.Windows.Forms.Form();
            parent.Text = "Evsalin";
            parent.Shown += (s, e) =>
            {
                using (SettingsForm settings = new SettingsForm(parent))
                {
                    settings.ShowDialog(parent);
                }
                parent.Close();
            };
            Application.Run(parent);
        }
    }
}
