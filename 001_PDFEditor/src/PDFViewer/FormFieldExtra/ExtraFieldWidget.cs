using System.Linq;
using PDFEditor.PDFViewer.FormFields;


namespace PDFEditor.PDFViewer.FormFieldExtra
{
    /// <summary>
    /// This widget is very different from a form widget created by FormFieldFactory.
    /// Since we are adding new user controls (that we design)
    /// the standard widgets will probably be too specific for our stuff.
    /// so this one will only inherit basic methods from the common ancestor class.
    /// </summary>
    public class ExtraFieldWidget : Widget
    {
        /// <summary>
        /// Marks this widget as an extra control through the base flag, so code reading that flag
        /// can tell it apart from form widgets.
        /// </summary>
        public ExtraFieldWidget() : base()
        {
            _isExtraControl = true;
        }
    }

}//end ns
