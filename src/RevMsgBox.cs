/*
 * Wraps a RevMsgWindow dialog in static calls that set its font, icon, title, buttons, message and
 * default button, show it modally, and return the result the window records. Each call creates and
 * disposes its own window, so no state carries over between calls.
 */
using System.Windows.Forms;

namespace BulkConfirm
{
    //-----------------------------------------------------------------------------
    public static class RevMsgBox
    {
        //-----------------------------------------------------------------------------
        public static int Show(string sText, string sTitle = "", float fSize = 11, string bt = "btOK", MessageBoxIcon icon = MessageBoxIcon.None, MessageBoxDefaultButton def = MessageBoxDefaultButton.Button1)
        {
            int iRtn = -1;

            // The using block disposes the window when it ends, so btRtn is read inside it, after
            // ShowDialog returns.
            using (RevMsgWindow rw = new RevMsgWindow())
            {
                rw.SetFontSize(fSize);
                // With MessageBoxIcon.None, SetImage is skipped.
                if (icon != MessageBoxIcon.None) rw.SetImage(icon);

                rw.SetTitle(sTitle);
                rw.SetResult(bt);
                rw.SetMessage(sText);
                rw.SetDefButton(def);
                rw.ShowDialog();
                iRtn = rw.btRtn;
            }
            return iRtn;
        }
        //-----------------------------------------------------------------------------
        public static int[] ShowWithCheck(string sText, string sTitle = "", float fSize = 11, string bt = "btOK", MessageBoxIcon icon = MessageBoxIcon.None, MessageBoxDefaultButton def = MessageBoxDefaultButton.Button1)
        {
            int[] iRtn = { -1,0 };

            using (RevMsgWindow rw = new RevMsgWindow())
            {
                rw.SetFontSize(fSize);
                // Only this variant turns on the check box; its state comes back through ckRtn.
                rw.ShowCheck();
                if (icon != MessageBoxIcon.None) rw.SetImage(icon);

                rw.SetTitle(sTitle);
                rw.SetResult(bt);
                rw.SetMessage(sText);
                rw.SetDefButton(def);
                rw.ShowDialog();
                // Element 0 holds the button result and element 1 the check box state.
                iRtn[0] = rw.btRtn;
                iRtn[1] = rw.ckRtn;
            }
            return iRtn;
        }
    }
}
