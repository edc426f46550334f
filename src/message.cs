/*
 * Shows an asterisk message box and returns true only for OK or Yes; any other answer, Cancel or
 * No included, gives false.
 */
using System.Windows.Forms;

namespace Hydro.CommonBase
{
    public class message
    {
        public static bool show(string caption, string content, MessageBoxButtons boxButtons = MessageBoxButtons.OKCancel)
        {

            DialogResult dbr = MessageBox.Show(content, caption, boxButtons, MessageBoxIcon.Asterisk);
            if (dbr == DialogResult.OK || dbr == DialogResult.Yes)
                return true;
            return false;
        }
    }
}
