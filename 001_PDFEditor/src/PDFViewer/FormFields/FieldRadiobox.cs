/*
 * Keeps a radio button group's selection as the index of the checked widget in Widgets, or -1 when
 * none is checked. Reading the PDF sets that index by matching the group's value to each widget's
 * export value, and each visible widget becomes a WidgetRadiobox with its own Checked flag.
 * Opening the editor on one widget selects it and attaches a CustomRadiobox whose CheckedChanged
 * handler updates Value. Reading the control back copies its state into the edited widget and
 * rescans all widgets. Drawing paints a translucent background and a checked or unchecked radio
 * image into each widget's current rectangle.
 */
using O2S.Components.PDF4NET.Forms;
using PDFEditor.PDFViewer.MainView;
using System.Drawing;
using System.Windows.Forms;
using PDFEditor.PDFViewer.FormFillCustomized;
using PDFEditor.Properties;
using System;

namespace PDFEditor.PDFViewer.FormFields
{
    public class FieldRadiobox : FieldBase
    {
        /// <summary>
        /// Alpha 100 of 255 lets the page show through the highlight drawn behind each radio image.
        /// </summary>
        private static readonly Color COLOR_BACKGROUND = Color.FromArgb(100, 246, 219, 46);

        public static readonly Color COLOR_BACKGROUND1 = Color.Red;

        public static readonly Color COLOR_BORDER = Color.Black;

        public static readonly Color COLOR_FORE = Color.Black;

        /// <summary>
        /// Replaced by the control built in PrepareWinformsControl; UpdateControl and the
        /// CheckedChanged handler work on whichever control it holds.
        /// </summary>
        private CustomRadiobox _radiobox = new CustomRadiobox();

        /// <summary>
        /// The state is the boxed int index, so SetCurrentState and IsChanged cast it straight back
        /// to int.
        /// </summary>
        public override object GetCurrentState()
        {
            return Value;
        }

        public override void SetCurrentState(object state)
        {
            // The open editor takes the state first, as it is read back when it closes; its
            // CheckedChanged handler sets Value, so Value is set after.
            if (_realUserControl != null)
                _radiobox.Checked = Widgets.IndexOf(_realUserControl) == (int)state;
            Value = state;
            // Only the widget at the given index is marked checked; an index of -1 or one past the
            // end leaves every widget unchecked.
            for (int i = 0; i < Widgets.Count; i++)
            {
                if (i != (int)(state))
                {
                    ((WidgetRadiobox)Widgets[i]).Checked = false;
                }
                else
                {
                    ((WidgetRadiobox)Widgets[i]).Checked = true;
                }
            }
        }

        /// <summary>
        /// Both Value and oldState must be boxed ints; for example, Value 2 against an old state of
        /// -1 reports a change.
        /// </summary>
        public override bool IsChanged(object oldState)
        {
            int val = (int)(this.Value);
            int oldVal =(int)( oldState);
            return oldVal != val;
        }

        public FieldRadiobox()
            : base()
        {
            _fieldType = EFieldType.Radiobox;
            _pdfFieldType = PDFFieldType.RadioButton;
        }

        protected override void ReadFieldObject(PDFField field)
        {
            Name = field.Name;
            PDFRadioButtonListField radioboxGroup = (PDFRadioButtonListField)field;
            MappingName = radioboxGroup.MappingName;

            // The first widget whose export value equals the text of the group value gives the
            // index; for example, export values Yes and No with group value No give 1.
            for (int i = 0; i < field.Widgets.Count; i++)
            {
                if (radioboxGroup.Value.ToString() == ((PDFCheckWidget)field.Widgets[i]).ExportValue)
                {
                    this.Value = i;
                    return;
                }
            }

            // No widget matched the group value, so nothing is selected.
            this.Value = -1;
        }

        protected override Widget ReadFieldWidget(PDFField field, PDFFieldWidget fieldWidget)
        {
            // Hidden and NoView widgets produce no WidgetRadiobox; null is returned for them.
            if (fieldWidget.VisibilityStatus == PDFFieldWidgetVisibilityStatus.Hidden || 
                fieldWidget.VisibilityStatus == PDFFieldWidgetVisibilityStatus.NoView) return null;

            WidgetRadiobox widget = new WidgetRadiobox();
            widget.RootField = this;            
            
            // The same rectangle serves as both the original and the in-page rectangle, and the
            // current rectangle starts at zoom 1.0 with no page offset until drawing recomputes
            // it.
            widget.OriginalRectangle = CalculateOriginalRectangle(fieldWidget);
            widget.OriginalInPageRectangle = CalculateOriginalRectangle(fieldWidget);
            widget.CurrentRectangle = CalculateCurrentRectangle(widget, 1.0, 0, 0);            
            // Each widget keeps the PDF's own checked flag, separate from the index read in
            // ReadFieldObject.
            widget.Checked = ((PDFCheckWidget)fieldWidget).Checked;

            PDFRadioButtonItem item = (PDFRadioButtonItem)fieldWidget;

            return widget;
        }

        protected override object ReadWinformsControlValue(Control control)
        {
            // The edited widget takes the control's state first, so the scan below sees the user's
            // choice.
            if (_realUserControl != null)
            {
                var widget = (WidgetRadiobox)this._realUserControl;
                widget.Checked = (control as CustomRadiobox).Checked;
            }

            // The first checked widget wins and any later checked ones are ignored; if none is
            // checked, Value becomes -1.
            for (int i = 0; i < Widgets.Count; i++)
            {
                var widget = ((WidgetRadiobox)Widgets[i]);
                if (widget.Checked)
                {                    
                    Value = i;
                    return i;
                }
            }

            Value = -1;
            return -1;
        }

        protected override Control PrepareWinformsControl(Widget widget)
        {
            var control = new CustomRadiobox();
            control.Location = widget.CurrentRectangle.Location;
            control.Size = widget.CurrentRectangle.Size;
            control.Name = widget.RootField.Name;
            control.Tag = widget.RootField.MappingName;
                        
            // Opening the editor on a widget selects it: every widget in the group is cleared and
            // only this one is set, so the control always starts checked.
            for (int i = 0; i < Widgets.Count; i++)
            {
                ((WidgetRadiobox)Widgets[i]).Checked = false;
            }

            ((WidgetRadiobox)widget).Checked = true;
            control.Checked = ((WidgetRadiobox)widget).Checked;

            // The handler reads _radiobox, which is assigned this control just below.
            control.CheckedChanged += new EventHandler(this.radiobox_CheckedChanged);

            this._radiobox = control;

            return control;
        }

        void radiobox_CheckedChanged(object sender, EventArgs e)
        {
            if (this.Widgets == null) return;

            // Value follows the control: checked takes the edited widget's Index, and unchecked
            // clears the selection to -1.
            if (this._radiobox.Checked == true)
            {
                Value = this._realUserControl.Index;
            }
            else
            {
                Value = -1;
            }

            // Asks the containing control to repaint after the change.
            _radiobox.Parent.Invalidate();
        }

        protected override void UpdateControl(Widget widget, Graphics g, double zoomLevel, Rectangle movingSlack, Zoomable containerPage)
        {
            // Recomputing the rectangle at the current zoom and page origin keeps the control
            // aligned with the drawn page as the zoom or page position changes.
            widget.CurrentRectangle = CalculateCurrentRectangle(widget, zoomLevel, containerPage.OriginalX, containerPage.OriginalY);

            _radiobox.Location = new Point(widget.CurrentRectangle.X, widget.CurrentRectangle.Y);
            _radiobox.Size = new Size(widget.CurrentRectangle.Width, widget.CurrentRectangle.Height);
        }

        protected override void DrawWidget(Widget widget, Graphics g, double zoomLevel, Rectangle movingSlack, Zoomable containerPage, bool fillMode)
        {
            widget.CurrentRectangle = CalculateCurrentRectangle(widget, zoomLevel, containerPage.OriginalX, containerPage.OriginalY);
            
            bool isChecked = false;
            isChecked = ((WidgetRadiobox)widget).Checked;

            // The background is filled at the widget's unzoomed size and stretched to the current
            // rectangle by DrawImage, so the highlight covers the widget at any zoom.
            using (Bitmap bm = new Bitmap(widget.OriginalRectangle.Width, widget.OriginalRectangle.Height))
            {
                using (Graphics g1 = Graphics.FromImage(bm))
                {
                    using (Brush brushBackground = new SolidBrush(COLOR_BACKGROUND))
                    {
                        g1.FillRectangle(brushBackground, new Rectangle(0, 0, bm.Width, bm.Height));
                    }

                    using (Bitmap checkboxBm = this.GetCkecboxImage(isChecked, widget.CurrentRectangle, g))
                    {
                        g.DrawImage(bm, widget.CurrentRectangle);
                        // The radio image goes on top of the background, scaled to the same
                        // rectangle.
                        g.DrawImage(checkboxBm, widget.CurrentRectangle);
                    }                    
                }
            }
        }

        /// <summary>
        /// Only isChecked picks the image; the caller's using block disposes the returned bitmap
        /// after drawing it.
        /// </summary>
        private Bitmap GetCkecboxImage(bool isChecked, Rectangle currentRectangle, Graphics g)
        {
            if (isChecked)
            {
                return Resources.fill_radio_checked_transparent;
            }
            else
            {
                return Resources.fill_radio_transparent;
            }
        }
    }
}
