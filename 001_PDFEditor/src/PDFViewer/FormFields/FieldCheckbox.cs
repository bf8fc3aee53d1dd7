/*
 * Connects a PDF checkbox form field to the editor's viewer. ReadFieldObject copies the field's
 * name, mapping name and checked state into Value. ReadFieldWidget builds a checkbox widget for
 * each visible PDF widget. DrawWidget paints that widget as a translucent tinted box with a
 * checked or unchecked image on top. For filling, PrepareWinformsControl places a CustomCheckbox
 * over the widget, UpdateControl keeps it in line with the zoom, and the state methods exchange
 * the boxed bool held in Value.
 */
using System.Windows.Forms;
using System.Drawing;
using PDFEditor.PDFViewer.MainView;
using PDFEditor.PDFViewer.FormFillCustomized;

namespace PDFEditor.PDFViewer.FormFields
{
    public class FieldCheckbox : FieldBase
    {
        /// <summary>
        /// Alpha 100 of 255 leaves the tint about 39% opaque, so page content under the box stays
        /// visible.
        /// </summary>
        private static readonly Color COLOR_BACKGROUND = Color.FromArgb(100, 246, 219, 46);
        public static readonly Color COLOR_BORDER = Color.Black;
        public static readonly Color COLOR_FORE = Color.Black;

        /// <summary>
        /// Replaced by each call to PrepareWinformsControl; UpdateControl and SetCurrentState act
        /// on whichever instance is stored last.
        /// </summary>
        private CustomCheckbox _checkbox = new CustomCheckbox();

        public FieldCheckbox()
            : base()
        {
            _fieldType = EFieldType.Checkbox;
            _pdfFieldType = O2S.Components.PDF4NET.Forms.PDFFieldType.CheckBox;
        }

        protected override void ReadFieldObject(O2S.Components.PDF4NET.Forms.PDFField field)
        {
            Name = field.Name;
            // The cast throws if the field is not a checkbox field, so this override relies on
            // being called only for checkbox fields.
            var fieldCheckbox = (O2S.Components.PDF4NET.Forms.PDFCheckBoxField)field;

            MappingName = fieldCheckbox.MappingName;
            Value = fieldCheckbox.Checked;
        }

        protected override Widget ReadFieldWidget(O2S.Components.PDF4NET.Forms.PDFField field, O2S.Components.PDF4NET.Forms.PDFFieldWidget fieldWidget)
        {
            // Hidden and NoView widgets yield no widget at all, so they are never drawn or
            // edited.
            if (fieldWidget.VisibilityStatus == O2S.Components.PDF4NET.Forms.PDFFieldWidgetVisibilityStatus.Hidden ||
                fieldWidget.VisibilityStatus == O2S.Components.PDF4NET.Forms.PDFFieldWidgetVisibilityStatus.NoView)
            {
                return null;
            }
            else
            {
                var widget = new WidgetCheckbox();
                widget.RootField = this;

                // Both rectangles start from the same widget bounds.
                widget.OriginalRectangle = CalculateOriginalRectangle(fieldWidget);
                widget.OriginalInPageRectangle = CalculateOriginalRectangle(fieldWidget);

                // Scale 1.0 and a zero page offset give the unzoomed position until the first draw
                // or update recomputes it.
                widget.CurrentRectangle = CalculateCurrentRectangle(widget, 1.0, 0, 0);

                return widget;
            }
        }

        protected override object ReadWinformsControlValue(Control control)
        {
            // The control passed in is expected to be the CustomCheckbox built by
            // PrepareWinformsControl.
            var chk = control as CustomCheckbox;
            return chk.Checked;
        }

        protected override Control PrepareWinformsControl(Widget widget)
        {
            var chk = new CustomCheckbox();
            chk.Location = widget.CurrentRectangle.Location;
            chk.Size = widget.CurrentRectangle.Size;

            chk.Name = widget.RootField.Name;
            chk.Tag = widget.RootField.MappingName;
            // The cast requires Value to already hold a bool, as set by ReadFieldObject or
            // SetCurrentState.
            chk.Checked = (bool)Value;

            _checkbox = chk;
            return chk;
        }

        protected override void UpdateControl(Widget widget, Graphics g, double zoomLevel, Rectangle movingSlack, Zoomable containerPage)
        {
            var isChecked = (bool)Value;

            // Recomputing from the zoom and the page origin keeps the live control over the drawn
            // widget after zooming or scrolling.
            widget.CurrentRectangle = CalculateCurrentRectangle(widget, zoomLevel, containerPage.OriginalX, containerPage.OriginalY);

            _checkbox.Location = new Point(widget.CurrentRectangle.X, widget.CurrentRectangle.Y);
            _checkbox.Size = new Size(widget.CurrentRectangle.Width, widget.CurrentRectangle.Height);
        }

        protected override void DrawWidget(Widget widget, Graphics g, double zoomLevel, Rectangle movingSlack, Zoomable containerPage, bool fillMode)
        {
            widget.CurrentRectangle = CalculateCurrentRectangle(widget, zoomLevel, containerPage.OriginalX, containerPage.OriginalY);

            var isChecked = (bool)Value;

            // The tint bitmap keeps the unzoomed size; DrawImage then stretches it to
            // CurrentRectangle.
            using (Bitmap bmp = new Bitmap(widget.OriginalRectangle.Width, widget.OriginalRectangle.Height))
            {
                // We disregarding the zoom here ...
                using (var gr = Graphics.FromImage(bmp))
                {
                    using (Brush brushBackground = new SolidBrush(COLOR_BACKGROUND))
                    {
                        gr.FillRectangle(brushBackground, new Rectangle(0, 0, bmp.Width, bmp.Height));
                    }

                    using (var img = GetCkecboxImage(isChecked, widget.CurrentRectangle, g))
                    {
                        g.DrawImage(bmp, widget.CurrentRectangle);
                        // Drawn after the tint so the check image sits on top of the background.
                        g.DrawImage(img, widget.CurrentRectangle);
                    }
                }
            }
        }

        private Bitmap GetCkecboxImage(bool isChecked, Rectangle currentRectangle, Graphics g)
        {
            if (isChecked)
                return PDFEditor.Properties.Resources.fill_checked_transparent;
            else
                return PDFEditor.Properties.Resources.fill_unchecked_transparent;
        }

        public override object GetCurrentState()
        {
            return Value;
        }

        public override void SetCurrentState(object state)
        {
            // Updates the model and the live control together, so undo and redo show on screen
            // straight away.
            Value = state;
            _checkbox.Checked = (bool)state;
        }

        public override bool IsChanged(object oldState)
        {
            var actualState = (bool)this.Value;
            var oldState_ = (bool)oldState;

            // Both states must be bools; any other type makes the casts throw.
            return oldState_ != actualState;
        }
    }
}
