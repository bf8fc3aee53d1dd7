/*
 * Edits a PDF text field whose Value is the field's text. Reading the PDF copies the name, value,
 * password, multiline and max-length settings, and each visible widget becomes a WidgetTextbox
 * with its font, its alignment and a line count taken from its height and font size. Both the
 * editing CustomTextbox and the drawn text pick a font by scaling a starting font in 10% steps
 * until the text, measured in a Graphics, fits the widget's current rectangle. Before measuring,
 * the text is cut or padded to the number of lines the box can show, so the font suits the box and
 * not only the typed lines.
 */
using System.Collections.Generic;
using System.Linq;
using O2S.Components.PDF4NET.Forms;
using PDFEditor.PDFViewer.MainView;
using System.Drawing;
using System.Windows.Forms;
using PDFEditor.PDFViewer.FormFillCustomized;
using System;

namespace PDFEditor.PDFViewer.FormFields
{
    public class FieldTextbox : FieldBase
    {
        private static readonly Color COLOR_BACKGROUND = Color.FromArgb(100, 246, 219, 46);
        private static readonly Color COLOR_FORE = Color.Black;

        private CustomTextbox _textbox = new CustomTextbox();
        
        public override object GetCurrentState()
        {
            return Value;
        }

        /// <summary>
        /// state must not be null, as its ToString becomes the editor's text.
        /// </summary>
        public override void SetCurrentState(object state)
        {
            Value = state;
            _textbox.Text = state.ToString();
        }

        /// <summary>
        /// Comparison is on ToString text, so a null Value or oldState throws.
        /// </summary>
        public override bool IsChanged(object oldState)
        {
            string val = this.Value.ToString();
            string oldVal = oldState.ToString();
            return oldVal != val;
        }

        public FieldTextbox():base()
        {
            _fieldType = EFieldType.Textbox;
            _pdfFieldType = PDFFieldType.Textbox;
        }

        protected override void ReadFieldObject(PDFField field)
        {           
            Name = field.Name;
            // Value takes the field's own value object; later code reads it as a string.
            Value = field.Value;
            PDFTextBoxField txtbox = (PDFTextBoxField)field;            
            IsPassword = txtbox.Password;
            MappingName = txtbox.MappingName;
            Multiline = txtbox.Multiline;
            MaxLength = txtbox.MaxLength;
        }

        protected override Widget ReadFieldWidget(PDFField field, PDFFieldWidget fieldWidget)
        {
            if (fieldWidget.VisibilityStatus == PDFFieldWidgetVisibilityStatus.Hidden ||
                fieldWidget.VisibilityStatus == PDFFieldWidgetVisibilityStatus.NoView) return null;

            WidgetTextbox widget = new WidgetTextbox();
            widget.RootField = this;
            widget.ReadFontSize(fieldWidget.Font);
            widget.ReadFontStyle(fieldWidget.Font);
            widget.ReadFontFamily(fieldWidget.Font);
            widget.OriginalRectangle = CalculateOriginalRectangle(fieldWidget);            
            // This is how many lines fit the box height at the widget's font size; for example,
            // height 45 with font size 10 gives 4.5, and the 1f makes the division floating-point.
            widget.VisibleLines = 1f * widget.OriginalRectangle.Height / widget.GetFontSize();

            // The current rectangle starts at zoom 1.0 with no page offset until UpdateControl or
            // DrawWidget recomputes it.
            widget.CurrentRectangle = CalculateCurrentRectangle(widget, 1.0, 0, 0);

            PDFTextBoxWidget txtboxWidget = (PDFTextBoxWidget)fieldWidget;
            widget.SetPDFTextAlign(txtboxWidget.Align);
            return widget;
        }

        protected override object ReadWinformsControlValue(Control control)
        {
            return (control as CustomTextbox).Text;
        }

        protected override Control PrepareWinformsControl(Widget widget)
        {
            var control = new CustomTextbox();
            control.Location = widget.CurrentRectangle.Location;
            // The scroll-bar choice below reads RealMultiline.
            control.RealMultiline =  widget.RootField.Multiline;
            control.ClientSize = widget.CurrentRectangle.Size;
            control.Name = widget.RootField.Name;
            control.Text = (string)widget.RootField.Value;
            control.Tag = widget.RootField.MappingName;
            control.MaxLength = widget.RootField.MaxLength;
            // A zero PasswordChar leaves the text unmasked; password fields show asterisks.
            control.PasswordChar = widget.RootField.IsPassword ? '*' : (char)0;
            
            if (control.RealMultiline)
            {
                control.ScrollBars = ScrollBars.Vertical;
            }            

            // The starting font is the widget font scaled by the zoom. It is then resized until
            // the padded display text fits the current rectangle, and the result stays with the
            // control rather than being disposed here.
            using (var originalFont = widget.GetFont())
            {
                using (var zoomedFont = this.ZoomFont(originalFont, this._zoomLevel))
                {
                    var displayText = this.GetMultilineDisplayString(widget, control.Text);
                    control.Font = FindBestFitFont(widget, displayText, zoomedFont, widget.CurrentRectangle.Size);
                }
            }

            control.TextAlign = ((WidgetTextbox)(widget)).TextAlign;
            this._textbox = control;

            return control;
        }

        protected override void UpdateControl(Widget widget, Graphics g, double zoomLevel, Rectangle movingSlack, Zoomable containerPage)
        {
            // A Value that is not a string gives null here, which the display string turns into
            // empty text.
            string text = Value as string;

            widget.CurrentRectangle = CalculateCurrentRectangle(widget, zoomLevel, containerPage.OriginalX, containerPage.OriginalY);
           
            _textbox.Location = new Point(widget.CurrentRectangle.X, widget.CurrentRectangle.Y);
            _textbox.ClientSize = new Size(widget.CurrentRectangle.Width, widget.CurrentRectangle.Height);

            using (var originalFont = widget.GetFont())
            {
                using (var zoomedFont = this.ZoomFont(originalFont, this._zoomLevel))
                {
                    var displayText = this.GetMultilineDisplayString(widget, text);
                    // Here the fit starts from the unzoomed widget font and is measured on the
                    // page Graphics passed in.
                    _textbox.Font = FindBestFitFont(g, displayText, originalFont, widget.CurrentRectangle.Size);
                }
            }
        }

        /// <summary>
        /// A scratch bitmap at the widget's unzoomed size supplies a Graphics to measure with; the
        /// result does not depend on its pixels.
        /// </summary>
        private Font FindBestFitFont(Widget widget, string text, Font font, Size proposedSize)
        {
            using (Bitmap bm = new Bitmap(widget.OriginalRectangle.Width, widget.OriginalRectangle.Height))
            {
                using (Graphics g1 = Graphics.FromImage(bm))
                {
                    return this.FindBestFitFont(g1, text, font, proposedSize);
                }
            }
        }

        /// <summary>
        /// The size is multiplied by _zoomLevel; for example, a 10 pt font at zoom 1.5 becomes 15
        /// pt with the same name and style.
        /// </summary>
        private Font ZoomFont(Font font, double zoomLevel)
        {
            return new Font(font.Name, (float)(font.Size * this._zoomLevel), font.Style);
        }

        /// <summary>
        /// The font passed in is disposed on the first step of either loop, so callers must not use
        /// it afterwards, and the returned font is a new instance the caller owns. Blank text is
        /// measured as one space so that a size is still found.
        /// </summary>
        private Font FindBestFitFont(Graphics g, string text, Font font, Size proposedSize)
        {
            if (string.IsNullOrWhiteSpace(text)) text = " ";
            string s = text;
            float increment = .1f;

            // A font that already fits grows by 10% until it overflows and is then shrunk once;
            // for example, 10 fits, 11 fits and 12.1 overflows, giving 10.89.
            if (this.FontFits(g, s, font, proposedSize))
            {
                while (this.FontFits(g, s, font, proposedSize))
                {
                    Font oldFont = font;
                    font = new Font(oldFont.Name, oldFont.Size * (1 + increment), oldFont.Style);
                    oldFont.Dispose();
                    oldFont = null;
                }
                
                // 1 - 0.1 does not undo a 1.1 growth exactly, so the result is about 1% under the
                // last size that fit. The loop's last instance is disposed.
                Font fitting = new Font(font.Name, font.Size * (1 - increment), font.Style);
                font.Dispose();
                return fitting;
            }
            else
            {
                // A font that overflows shrinks by 10% per step and stops at the first size that
                // fits; for example, 10 goes to 9, then to 8.1.
                do
                {
                    Font oldFont = font;
                    font = new Font(oldFont.Name, oldFont.Size * (1 - increment), oldFont.Style);
                    oldFont.Dispose();
                    oldFont = null;
                } while (!this.FontFits(g, s, font, proposedSize));

                return font;
            }
        }

        private bool FontFits(Graphics g, string text, Font font, Size proposedSize)
        {
            // The measured width and height must both be within the proposed size, edges included.
            SizeF size = g.MeasureString(text, font);

            if ((size.Height <= proposedSize.Height) && ((size.Width <= proposedSize.Width)))
            {
                return true;
            }

            return false;
        }

        protected override void DrawWidget(Widget widget, Graphics g, double zoomLevel, Rectangle movingSlack, Zoomable containerPage, bool fillMode)
        {
            // The rectangle is recomputed for the current zoom and page origin before anything is
            // drawn into it.
            widget.CurrentRectangle = CalculateCurrentRectangle(widget, zoomLevel, containerPage.OriginalX, containerPage.OriginalY);
            
            string text = Value as string;            
            using (Font font = widget.GetFont())
            {
                using (StringFormat stringFormat = new StringFormat())
                {
                    stringFormat.Alignment = ((WidgetTextbox)widget).GetStringAlignment();
                    stringFormat.LineAlignment = StringAlignment.Center;
                    
                    // The translucent background is painted at the unzoomed size and stretched by
                    // DrawImage onto the current rectangle.
                    using (Bitmap bm = new Bitmap(widget.OriginalRectangle.Width, widget.OriginalRectangle.Height))
                    {
                        using (Graphics g1 = Graphics.FromImage(bm))
                        {
                            using (Brush brushBackground = new SolidBrush(COLOR_BACKGROUND))
                            {
                                g1.FillRectangle(brushBackground, new Rectangle(0, 0, bm.Width, bm.Height));
                            }

                            string displayText = this.GetMultilineDisplayString(widget, text);
                            // The fit is measured on the page Graphics against the current
                            // rectangle, so the text size follows the zoom.
                            using (var zoomedFont = this.FindBestFitFont(g, displayText, font, widget.CurrentRectangle.Size))
                            using (Brush brushFore = new SolidBrush(COLOR_FORE))
                            {
                                g.DrawImage(bm, widget.CurrentRectangle);
                                // Text is drawn in the current rectangle with the widget's
                                // horizontal alignment and centred vertically.
                                g.DrawString(displayText, zoomedFont, brushFore, new RectangleF(widget.CurrentRectangle.Left, widget.CurrentRectangle.Top, widget.CurrentRectangle.Width, widget.CurrentRectangle.Height), stringFormat);
                            }
                        }
                    }
                }
            }            
        }

        /// <summary>
        /// Single-line fields always show one line; multiline fields show as many whole lines as
        /// the unzoomed height holds at the font size, so height 45 and size 10 give 4.
        /// </summary>
        private int CountMaxVisibleLines(Widget widget)
        {
            if (!this.Multiline)
            {
                return 1;
            }

            double heightDouble = widget.OriginalRectangle.Height / widget.GetFontSize();
            return (int)Math.Floor(heightDouble);
        }

        private string GetMultilineDisplayString(Widget widget, string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }

            // Lines are split on Environment.NewLine, padded with single spaces up to the visible
            // count and rebuilt with exactly that many lines, so extra lines are dropped. For
            // example, "a" in a three-line box becomes "a" followed by two space lines, and a
            // visible count of zero gives an empty string.
            string[] tokens = text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            int maxVisibleLines = this.CountMaxVisibleLines(widget);

            var allLines = new List<string>(tokens);
            while (allLines.Count < maxVisibleLines)
            {
                allLines.Add(" ");
            }

            // rebuild text from all lines
            string rebuiltText = string.Empty;
            for (int i = 0; i < maxVisibleLines; i++)
            {
                rebuiltText += allLines[i];

                if (i + 1 < maxVisibleLines)
                {
                    rebuiltText += Environment.NewLine;
                }
            }

            return rebuiltText;
        }
    }
}
