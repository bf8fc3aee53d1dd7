/*
 * Shows a group of PDF check widgets in which at most one can be on. Value holds the index of the
 * checked widget in Widgets, or -1 when none is checked. ReadFieldObject finds that index by
 * matching the field value against each widget's export value, and ReadFieldWidget takes each
 * widget's own checked state. Opening an editor on a widget flips that widget's state, and
 * CheckedChanged on the editor then unchecks the other widgets. ReadWinformsControlValue copies
 * the editor's state back and finds Value again. SetCurrentState and IsChanged need a boxed int as
 * the state.
 */
using O2S.Components.PDF4NET;
using O2S.Components.PDF4NET.Forms;
using PDFEditor.PDFViewer;
using PDFEditor.PDFViewer.FormFillCustomized;
using PDFEditor.PDFViewer.MainView;
using PDFEditor.Properties;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PDFEditor.PDFViewer.FormFields
{
    public class FieldRadioCheckbox : FieldBase
    {
        public override object GetCurrentState()
        {
            return Value;
        }

        /// <summary>
        /// Makes the widget at index state the only checked one. Passing -1 unchecks them all.
        /// state must be a boxed int, or the cast throws.
        /// </summary>
        public override void SetCurrentState(object state)
        {
            // As in FieldRadiobox: the open editor takes the state first, its handler setting Value
            // and clearing the other widgets.
            if (_realUserControl != null)
                _radiobox.Checked = Widgets.IndexOf(_realUserControl) == (int)state;
            Value = state;
            for (int i = 0; i < Widgets.Count; i++)
            {
                if (i != (int)state)
                {
                    ((WidgetCheckbox)Widgets[i]).Checked = false;
                }
                else
                {
                    ((WidgetCheckbox)Widgets[i]).Checked = true;
                }
            }
        }

        /// <summary>
        /// Both values must be boxed ints, as stored by ReadFieldObject and
        /// ReadWinformsControlValue.
        /// </summary>
        public override bool IsChanged(object oldState)
        {
            int val = (int)Value;
            int oldVal = (int)oldState;
            return oldVal != val;
        }
        /// <summary>
        /// Replaced each time PrepareWinformsControl runs, so the handler and UpdateControl work on
        /// the most recent editor.
        /// </summary>
        private CustomCheckbox _radiobox = new CustomCheckbox();
        public FieldRadioCheckbox()
        { _fieldType = EFieldType.RadioCheckbox; _pdfFieldType = PDFFieldType.ButtonField; }

        /// <summary>
        /// Fills each widget with a see-through colour (alpha 100 of 255) under the check image.
        /// </summary>
        private static readonly Color COLOR_BACKGROUND = Color.FromArgb(100, 246, 219, 46);
        public static readonly Color COLOR_BACKGROUND1 = Color.Red;
        public static readonly Color COLOR_BORDER = Color.Black;
        public static readonly Color COLOR_FORE = Color.Black;

        /// <summary>
        /// Value becomes the index of the first widget whose ExportValue equals the field value's
        /// string form. It is -1 if none matches.
        /// </summary>
        protected override void ReadFieldObject(PDFField field)
        {
            Name = field.Name;
            PDFCheckBoxField pdfRadiobox = (PDFCheckBoxField)field;
            this.MappingName = pdfRadiobox.MappingName;
            for (int i = 0; i < field.Widgets.Count; i++)
            {
                if (pdfRadiobox.Value.ToString() == ((PDFCheckWidget)field.Widgets[i]).ExportValue)
                {
                    Value = i;
                    return;
                }
            }
            Value = -1;
        }

        protected override Widget ReadFieldWidget(PDFField field, PDFFieldWidget fieldWidget)
        {
            // Widgets hidden by their flags produce no viewer widget.
            if (fieldWidget.VisibilityStatus == PDFFieldWidgetVisibilityStatus.HiddenByFlag || fieldWidget.VisibilityStatus == PDFFieldWidgetVisibilityStatus.HiddenByFlagsAndViewMedia)
            {
                return null;
            }

            WidgetCheckbox widgetRadiobox = new WidgetCheckbox();
            widgetRadiobox.RootField = this;
            widgetRadiobox.OriginalRectangle = CalculateOriginalRectangle(fieldWidget);
            // Both rectangles come from the same PDF rectangle.
            widgetRadiobox.OriginalInPageRectangle = CalculateOriginalRectangle(fieldWidget);
            widgetRadiobox.CurrentRectangle = CalculateCurrentRectangle(widgetRadiobox, 1, 0, 0);

            PDFCheckWidget fieldRadioboxWidget = (PDFCheckWidget)fieldWidget;
            // Each widget starts with its checked state from the PDF, not from Value.
            widgetRadiobox.Checked = fieldRadioboxWidget.Checked;
            return widgetRadiobox;
        }

        protected override object ReadWinformsControlValue(Control control)
        {
            // Copies the editor's state back into the widget it was opened for, before the scan
            // below.
            if (_realUserControl != null)
            {
                ((WidgetCheckbox)_realUserControl).Checked = (control as CustomCheckbox).Checked;
            }
            // The first checked widget gives the result. If none is checked, the result is -1.
            for (int i = 0; i < Widgets.Count; i++)
            {
                if (((WidgetCheckbox)Widgets[i]).Checked)
                {
                    Value = i;
                    return i;
                }
            }
            Value = -1;
            return -1;
        }

        /// <summary>
        /// Opening the editor counts as a click, so the widget's state is flipped before the
        /// control copies it.
        /// </summary>
        protected override Control PrepareWinformsControl(Widget widget)
        {
            CustomCheckbox radiobox = new CustomCheckbox();
            radiobox.Location = widget.CurrentRectangle.Location;
            radiobox.Size = widget.CurrentRectangle.Size;
            radiobox.Name = widget.RootField.Name;
            radiobox.Tag = widget.RootField.MappingName;
            ((WidgetCheckbox)widget).Checked = !((WidgetCheckbox)widget).Checked;
            radiobox.Checked = ((WidgetCheckbox)widget).Checked;

            // When the click turns the widget on, every other widget in the group is turned off.
            // When it turns the widget off, the others are left as they are.
            if (radiobox.Checked)
            {
                for (int i = 0; i < Widgets.Count; i++)
                {
                    if (Widgets[i] != widget)
                    {
                        ((WidgetCheckbox)Widgets[i]).Checked = false;
                    }
                    else
                    {
                        ((WidgetCheckbox)Widgets[i]).Checked = radiobox.Checked;
                    }
                }
            }
            _radiobox = radiobox;
            // A new handler is attached to each new control. This handler keeps Value and the
            // other widgets in step with it.
            _radiobox.CheckedChanged += new EventHandler(radiobox_CheckedChanged);
            return radiobox;
        }

        private void radiobox_CheckedChanged(object sender, EventArgs e)
        {
            // Exits early when the field has no widget list.
            if (Widgets == null)
            {
                return;
            }
            // Checking the editor sets Value to the edited widget's Index. Unchecking it sets
            // Value to -1.
            if (_radiobox.Checked)
            {
                Value = _realUserControl.Index;
            }
            else
            {
                Value = -1;
            }
            // Unchecks every widget except the one being edited, or every widget when no widget is
            // being edited.
            for (int i = 0; i < Widgets.Count; i++)
            {
                if (_realUserControl == null || Widgets[i] != _realUserControl)
                {
                    ((WidgetCheckbox)Widgets[i]).Checked = false;
                }
            }
            // Redraws the parent so that the widgets just unchecked are painted again.
            _radiobox.Parent.Invalidate();
        }


        /// <summary>
        /// Moves and resizes the editor to the widget's rectangle at the current zoom and page
        /// position.
        /// </summary>
        protected override void UpdateControl(Widget widget, Graphics g, double zoomLevel, Rectangle movingSlack, Zoomable containerPage)
        {
            widget.CurrentRectangle = CalculateCurrentRectangle(widget, zoomLevel, containerPage.OriginalX, containerPage.OriginalY);
            _radiobox.Location = new Point(widget.CurrentRectangle.X, widget.CurrentRectangle.Y);
            _radiobox.Size = new Size(widget.CurrentRectangle.Width, widget.CurrentRectangle.Height);
        }

        protected override void DrawWidget(Widget widget, Graphics g, double zoomLevel, Rectangle movingSlack, Zoomable containerPage, bool fillMode)
        {
            widget.CurrentRectangle = CalculateCurrentRectangle(widget, zoomLevel, containerPage.OriginalX, containerPage.OriginalY);
            bool isChecked = false;
            isChecked = ((WidgetCheckbox)widget).Checked;

            // The background is drawn at unzoomed size and stretched. The check image is then
            // drawn over the same rectangle.
            using (Bitmap bitmap = new Bitmap(widget.OriginalRectangle.Width, widget.OriginalRectangle.Height))
            using (Graphics textGraphics = Graphics.FromImage(bitmap))
            using (Brush brushBackground = new SolidBrush(COLOR_BACKGROUND))
            {
                textGraphics.FillRectangle(brushBackground, new Rectangle(0, 0, bitmap.Width,
                    bitmap.Height));

                using (Bitmap ckecbox = GetCkecboxImage(isChecked, widget.CurrentRectangle, g))
                {
                    g.DrawImage(bitmap, widget.CurrentRectangle);
                    g.DrawImage(ckecbox, widget.CurrentRectangle);
                }
            }
        }

        /// <summary>
        /// Picks the image only from isChecked.
        /// </summary>
        private Bitmap GetCkecboxImage(bool isChecked, Rectangle currentRectangle, Graphics g)
        {
            if (isChecked)
            {
                return Resources.fill_checked_transparent;
            }
            else
            {
                return Resources.fill_unchecked_transparent;
            }
        }
    }
}
