using System;
using System.Windows.Forms;

namespace PDFEditor.CtrlOverrides
{

    /// <summary>
    /// Vertical scrollbar that raises an EndScroll event when a scroll operation ends.
    /// </summary>
    public class MyVerticalScrollbar : VScrollBar
    {

        public event EventHandler EndScroll;

        /// <summary>
        /// EndScroll fires before the base handler raises Scroll for the same event.
        /// </summary>
        protected override void OnScroll(ScrollEventArgs se)
        {
            if (se.Type == ScrollEventType.EndScroll)
                FireEndScroll(EventArgs.Empty);
            base.OnScroll(se);
        }

        protected void FireEndScroll(EventArgs e)
        {
            if (EndScroll != null)
            {
                EndScroll(this, e);
            }
        }
    }
}
