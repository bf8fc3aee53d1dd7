/*
 * One undo entry: the operation, field type, page, and old and new state, plus either a form
 * field's name and widget index or an extra control's ID and creation parameters.
 */
using PDFEditor.PDFViewer.FormFields;

namespace PDFEditor.PDFViewer.UndoRedo
{
    public class StateInformation
    {
        public int PageNumber;
        public string Name;
        public object NewState;
        public object OldState;
        public int WidgetIndex;
        public EFieldType FieldType;
        public string ID;
        protected PDFEditor.PDFViewer.FormFieldExtra.ExtraFieldCreationParameters _creationParameters;
        public EUserOperationType UserOperationType;
        public PDFEditor.PDFViewer.FormFieldExtra.ExtraFieldCreationParameters CreationParameters
        {
            get
            {
                return _creationParameters;
            }
            set
            {
                _creationParameters = value;
            }
        }

    }
}
