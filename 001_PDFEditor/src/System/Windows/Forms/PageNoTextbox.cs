/*
 * Text box that selects its whole contents on gaining focus and on every click, so typing replaces
 * what was there.
 */
using System.Windows.Forms;

namespace System.Windows.Forms
{
    public class PageNoTextbox: TextBox
    {
        protected override void OnEnter(System.EventArgs e)
        {
            base.OnEnter(e);
            SelectAll();
            Focus();
        }

        protected override void OnClick(System.EventArgs e)
        {
            base.OnClick(e);
            SelectAll();
            Focus();
        }
    }
}
