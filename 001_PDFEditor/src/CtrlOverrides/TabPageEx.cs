using System;
using System.Windows.Forms;

namespace PDFEditor.CtrlOverrides
{
    /// <summary>
    /// Tab page that repaints its parent when its text changes.
    /// </summary>
    public class TabPageEx : TabPage
    {
        public TabPageEx()
        {
        }

        public TabPageEx(string text) : base(text)
        {
        }

        /// <summary>
        /// Owner-drawn tab headers do not repaint by themselves when the text changes, so the
        /// parent tab control is redrawn at once.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // A page not yet added to a control has no parent to repaint.
            if (this.Parent == null)
            {
                return;
            }
            this.Parent.Invalidate();
            this.Parent.Refresh();
        }

    }//end class

}//end ns
