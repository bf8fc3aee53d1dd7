/*
 * Cancelable event data naming the TabPage that is about to close; a handler can set Cancel to ask
 * that the close not happen. The one-argument constructor starts with Cancel false.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace PDFEditor.CtrlOverrides
{
    public class PageClosingEventArgs : CancelEventArgs
    {
        private TabPage _closingTabPage = null;
        public PageClosingEventArgs(TabPage closingTabPage, bool cancel) : base(cancel)
        {
            _closingTabPage = closingTabPage;
        }

        public PageClosingEventArgs(TabPage closingTabPage) : base(false)
        {
            _closingTabPage = closingTabPage;
        }

        public TabPage ClosingTabPage
        {
            get
            {
                return this._closingTabPage;
            }
        }
    }
}
