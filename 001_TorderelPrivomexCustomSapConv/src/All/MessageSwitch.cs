/*
 * Shows a message in a Windows Forms message box or, when UseConsole is set, writes only the text
 * to the console.
 */
using System;
using System.Windows.Forms;

namespace Torderel.Privomex.Custom.SapConv.All
{

    public class MessageSwitch
    {
        public static bool UseConsole = false;

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if (UseConsole)
            {
                Console.WriteLine(text);
                // Console mode always returns DialogResult.None, so callers checking for Yes or OK
                // never see them there.
                return DialogResult.None;
            }

            return MessageBox.Show(text, caption, buttons, icon);
        }
    }
}
