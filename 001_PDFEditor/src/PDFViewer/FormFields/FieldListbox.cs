/*
 * Shows a PDF list box field in the viewer, both as a drawn image and as an editable WinForms list
 * box. ReadFieldObject copies the field's value and its name/value items. ReadFieldWidget then
 * builds a WidgetListbox for each widget that is not hidden, with its rectangle, font and first
 * visible row. DrawWidget paints the items from that row into a bitmap. PrepareWinformsControl
 * fills a CustomListbox with the same items, UpdateControl keeps it placed for the current zoom,
 * and ReadWinformsControlValue turns its selection back into an item value. The selection is kept
 * only in Value and matched against item values as strings.
 */
using O2S.Components.PDF4NET;
using O2S.Components.PDF4NET.Forms;
using PDFEditor.PDFViewer;
using PDFEditor.PDFViewer.FormFillCustomized;
using PDFEditor.PDFViewer.MainView;
using PDFEditor.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PDFEditor.PDFViewer.FormFields
{
    public class FieldListbox : FieldBase
    {
        public override object GetCurrentState()
        {
            return Value;
        }

        /// <summary>
        /// Restores a snapshot from GetCurrentState and selects the matching row in the last
        /// prepared list box. Value must not be null, because its string form is compared with
        /// every item.
        /// </summary>
        public override void SetCurrentState(object state)
        {
            Value = state;
            int ind = -1;
            for (int i = 0; i < _items.Count; i++)
            {
                // The loop does not stop at the first match, so if two items share a value the
                // later row is selected.
                if (Value.ToString() == _items[i].Value)
                {
                    ind = i;
                }
            }
            // If no item matches, ind stays -1 and the list box is left with no selection.
            _listbox.SelectedIndex = ind;
        }

        /// <summary>
        /// Both states are compared by their string forms, so a value and an equal string count as
        /// unchanged. Neither state may be null.
        /// </summary>
        public override bool IsChanged(object oldState)
        {
            string val = Value.ToString();
            string oldVal = oldState.ToString();
            return oldVal != val;
        }
        /// <summary>
        /// This placeholder is replaced by the control that PrepareWinformsControl builds, and
        /// UpdateControl and SetCurrentState act on whichever control was prepared last.
        /// </summary>
        private CustomListbox _listbox = new CustomListbox();
        public FieldListbox()
        { _fieldType = EFieldType.Listbox; _pdfFieldType = PDFFieldType.ListField; }

        private static readonly Color COLOR_BACKGROUND = Color.FromArgb(100, 246, 219, 46);
        private static readonly Color COLOR_FORE = Color.Black;

        /// <summary>
        /// One list entry. Name is the text shown to the user, and Value is what is matched against
        /// the field's Value. ToString returns Name so the list box displays the name.
        /// </summary>
        private struct NamedValue
        {
            public string Name { get; set; }
            public string Value { get; set; }
            public override string ToString()
            { return Name; }
        }

        private bool _multipleSelect;
        /// <summary>
        /// Filled by ReadFieldObject in the PDF's item order. The list box, the drawn image and all
        /// index lookups share this order.
        /// </summary>
        private List<NamedValue> _items;

        protected override void ReadFieldObject(PDFField field)
        {
            Name = field.Name;
            // The raw field value is kept as given and is only compared through ToString later.
            Value = field.Value;
            PDFListBoxField pdfListbox = (PDFListBoxField)field;
            this.MappingName = pdfListbox.MappingName;
            _items = new List<NamedValue>();

            _multipleSelect = IsMultipleSelect(pdfListbox);


            // Items are copied into plain structs so that later drawing and editing do not go back
            // to the PDF field.
            foreach (PDFListItem item in pdfListbox.Items)
            {
                NamedValue nv = new NamedValue();
                nv.Name = item.Name;
                nv.Value = item.Value;
                _items.Add(nv);
            }
        }

        private bool IsMultipleSelect(PDFListBoxField fieldListbox)
        {
            return false;
        }

        /// <summary>
        /// Picks the first row to show so that the PDF's selected item is visible. Example: with
        /// 100 px of height and a 20 px font, 5 rows fit. Out of 20 items, a selection at index 12
        /// gives 12 - 2 = 10, which centres it. A selection at index 18 hits the end case and gives
        /// 20 - 5 = 15. A selection at index 3 stays at 0.
        /// </summary>
        private int GetInitialTopIndex(PDFListBoxField fieldListbox, WidgetListbox widget)
        {
            if (fieldListbox.SelectedIndex == -1)
            {
                return 0;
            }

            // Measured at zoom 1 with no page offset, so the row count depends only on the
            // widget's size in the PDF.
            Rectangle slack = CalculateCurrentRectangle(widget, 1, 0, 0);

            int fixedItemHeight;
            int availableHeight = slack.Height;
            using (Font font = widget.GetFont())
            {
                fixedItemHeight = font.Height;
            }
            int totalItemsCount = fieldListbox.Items.Count;
            int selectedIndex = fieldListbox.SelectedIndex;
            int visibleItemsCount = (int)Math.Floor(1D * availableHeight / fixedItemHeight);

            // Every item fits, so there is nothing to scroll.
            if (visibleItemsCount > totalItemsCount)
            {
                return 0;
            }

            if (selectedIndex < visibleItemsCount)
            {
                return 0;
            }

            // If the selection were centred, the view would run past the last item, so the view is
            // pinned to the bottom instead.
            if (selectedIndex + visibleItemsCount > totalItemsCount)
            {
                return totalItemsCount - visibleItemsCount;
            }

            return selectedIndex - (int)Math.Floor(1D * visibleItemsCount / 2);
        }

        protected override Widget ReadFieldWidget(PDFField field, PDFFieldWidget fieldWidget)
        {
            // Widgets hidden by their flags produce no viewer widget.
            if (fieldWidget.VisibilityStatus == PDFFieldWidgetVisibilityStatus.HiddenByFlag || fieldWidget.VisibilityStatus == PDFFieldWidgetVisibilityStatus.HiddenByFlagsAndViewMedia)
            {
                return null;
            }

            WidgetListbox widgetListbox = new WidgetListbox();
            widgetListbox.RootField = this;
            widgetListbox.ReadFontSize(fieldWidget.Font);
            widgetListbox.ReadFontStyle(fieldWidget.Font);
            widgetListbox.ReadFontFamily(fieldWidget.Font);
            widgetListbox.OriginalRectangle = CalculateOriginalRectangle(fieldWidget);
            // The row count is calculated as the height divided by the font size. The font must
            // already have been read from the PDF widget for this to work.
            widgetListbox.VisibleLines = 1F * widgetListbox.OriginalRectangle.Height / widgetListbox.GetFontSize();
            widgetListbox.CurrentRectangle = CalculateCurrentRectangle(widgetListbox, 1, 0, 0);
            // Needs OriginalRectangle and the font set above, since GetInitialTopIndex measures
            // both.
            widgetListbox.TopIndex = GetInitialTopIndex((PDFListBoxField)field, widgetListbox);

            PDFListBoxWidget fieldListboxWidget = (PDFListBoxWidget)fieldWidget;
            return widgetListbox;
        }

        /// <summary>
        /// Truncates the PDF rectangle to whole pixels and adds 3 pixels to the width. The height
        /// is kept as it is.
        /// </summary>
        protected override Rectangle CalculateOriginalRectangle(PDFFieldWidget fieldWidget)
        {
            int x = (int)fieldWidget.Rectangle.X;
            int y = (int)fieldWidget.Rectangle.Y;
            int width = (int)fieldWidget.Rectangle.Width + 3;
            int height = (int)fieldWidget.Rectangle.Height;
            return new Rectangle(x, y, width, height);
        }

        protected override object ReadWinformsControlValue(Control control)
        {
            (control as CustomListbox).Widget.TopIndex = (control as CustomListbox).TopIndex;
            // An empty string, rather than null, stands for no selection.
            if ((control as CustomListbox).SelectedItem == null)
            {
                return "";
            }
            // Returns the stored value of the chosen item, not its displayed name.
            return ((NamedValue)(control as CustomListbox).SelectedItem).Value;
        }

        protected override Control PrepareWinformsControl(Widget widget)
        {
            CustomListbox listbox = new CustomListbox();
            listbox.Location = widget.CurrentRectangle.Location;
            listbox.ClientSize = widget.CurrentRectangle.Size;
            listbox.Name = widget.RootField.Name;
            listbox.Tag = widget.RootField.MappingName;
            // These names match the NamedValue properties, and the rows added below are NamedValue
            // instances.
            listbox.DisplayMember = "Name";
            listbox.ValueMember = "Value";
            listbox.Widget = (WidgetListbox)widget;
            listbox.TopIndex = ((WidgetListbox)widget).TopIndex;
            int ind = -1;
            for (int i = 0; i < _items.Count; i++)
            {
                // As in SetCurrentState, the last item whose value matches Value is the one
                // selected. The row is added whether or not it matches.
                if (Value.ToString() == _items[i].Value)
                {
                    ind = i;
                }
                listbox.Items.Add(_items[i]);
            }
            listbox.SelectedIndex = ind;
            listbox.Height = widget.CurrentRectangle.Size.Height;
            listbox.Font = widget.GetFont();
            // Remembered so that UpdateControl and SetCurrentState can reach the open editor.
            _listbox = listbox;
            return listbox;
        }

        protected override void UpdateControl(Widget widget, Graphics g, double zoomLevel, Rectangle movingSlack, Zoomable containerPage)
        {
            string val = Value as string;
            // Recalculated for each call so that the editor follows the zoom and the page's
            // position.
            widget.CurrentRectangle = CalculateCurrentRectangle(widget, zoomLevel, containerPage.OriginalX, containerPage.OriginalY);
            _listbox.Location = new Point(widget.CurrentRectangle.X, widget.CurrentRectangle.Y);
            _listbox.ClientSize = new Size(widget.CurrentRectangle.Width, widget.CurrentRectangle.Height);
            using (Font font = widget.GetFont())
            {
                string displayString = GetMultilineDisplayString(widget, val);
                // The control keeps drawing with the zoomed font, so it is not disposed here.
                _listbox.Font = ZoomFont(font, _zoomLevel);
            }
        }

        /// <summary>
        /// Measures text on a temporary Graphics sized to the widget's unzoomed rectangle.
        /// </summary>
        private Font FindBestFitFont(Widget widget, string text, Font font, Size proposedSize)
        {
            using (Bitmap bitmap = new Bitmap(widget.OriginalRectangle.Width, widget.OriginalRectangle.Height))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                return FindBestFitFont(g, text, font, proposedSize);
            }
        }

        /// <summary>
        /// The caller still owns the font passed in. The font returned is new and must be owned by
        /// whoever keeps it.
        /// </summary>
        private Font ZoomFont(Font font, double zoomLevel)
        {
            return new Font(font.Name, (float)(font.Size * _zoomLevel), font.Style);
        }

        /// <summary>
        /// Steps the font size by 10% until the text just fits proposedSize. The font passed in is
        /// disposed as soon as it is replaced, so callers must not use it afterwards.
        /// </summary>
        private Font FindBestFitFont(Graphics g, string text, Font font, Size proposedSize)
        {
            // An empty string would measure as zero and fit at any size, so a single space is
            // measured instead.
            if (string.IsNullOrWhiteSpace(text))
            {
                text = " ";
            }

            float sizeSlack = 0.1F;

            // If the text already fits, the font grows until it no longer fits.
            if (FontFits(g, text, font, proposedSize))
            {
                while (FontFits(g, text, font, proposedSize))
                {
                    Font fontOld = font;
                    font = new Font(fontOld.Name, (float)(fontOld.Size * (1 + sizeSlack)), fontOld.Style);
                    fontOld.Dispose();
                    fontOld = null;
                }
                // Goes one step back from the first size that overflowed. Example: 10 fits, 11
                // overflows, and the result is 11 × 0.9 = 9.9.
                return new Font(font.Name, (float)(font.Size * (1 - sizeSlack)), font.Style);
            }
            else
            {
                // Otherwise the font shrinks until the text fits. The loop ends only once
                // MeasureString reports a size within bounds.
                while (FontFits(g, text, font, proposedSize) == false)
                {
                    Font fontOld = font;
                    font = new Font(fontOld.Name, (float)(fontOld.Size * (1 - sizeSlack)), fontOld.Style);
                    fontOld.Dispose();
                    fontOld = null;
                }
                return new Font(font.Name, font.Size, font.Style);
            }
        }

        /// <summary>
        /// The text fits only if both its measured height and its measured width are within the
        /// proposed size.
        /// </summary>
        private bool FontFits(Graphics g, string text, Font font, Size proposedSize)
        {
            SizeF textSize = g.MeasureString(text, font);

            if (textSize.Height <= proposedSize.Height
                && textSize.Width <= proposedSize.Width)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Draws the rows at unzoomed size into a bitmap the size of OriginalRectangle, then
        /// stretches that bitmap onto the zoomed rectangle.
        /// </summary>
        protected override void DrawWidget(Widget widget, Graphics g, double zoomLevel, Rectangle movingSlack, Zoomable containerPage, bool fillMode)
        {
            widget.CurrentRectangle = CalculateCurrentRectangle(widget, zoomLevel, containerPage.OriginalX, containerPage.OriginalY);
            string text;
            bool isHighLight = false;

            int currentTop = 0;
            using (Font font = widget.GetFont())
            {
                // Starts one row above the top, so that the increment in the loop puts the first
                // drawn row at y = 0.
                currentTop -= font.Height;
                using (StringFormat stringFormat = new StringFormat())
                {
                    stringFormat.Alignment = ((WidgetListbox)widget).GetStringAlignment();
                    stringFormat.LineAlignment = StringAlignment.Center;
                    // Rows past the bitmap's height are still drawn but are clipped off by the
                    // bitmap.
                    using (Bitmap bitmap = new Bitmap(widget.OriginalRectangle.Width, widget.OriginalRectangle.Height))
                    using (Graphics textGraphics = Graphics.FromImage(bitmap))
                    using (Brush brushBackground = new SolidBrush(COLOR_BACKGROUND))
                    using (Brush brushFore = new SolidBrush(COLOR_FORE))
                    {
                        textGraphics.FillRectangle(brushBackground, new Rectangle(0, 0, bitmap.Width, bitmap.Height));

                        // Drawing starts at the widget's TopIndex, so the image shows the same
                        // scroll position that the editor last had.
                        for (int i = ((WidgetListbox)widget).TopIndex; i < _items.Count; i++)
                        {
                            NamedValue item = _items[i];
                            text = item.Name;

                            // Every item whose value equals Value is highlighted, so items with
                            // the same value are all highlighted.
                            isHighLight = (_items[i].Value == Value.ToString());

                            currentTop += font.Height;
                            if (isHighLight)
                            {
                                textGraphics.FillRectangle(SystemBrushes.Highlight,
                                    new Rectangle(0, currentTop, widget.OriginalRectangle.Width, font.Height));
                                textGraphics.DrawString(text, font, SystemBrushes.HighlightText,
                                    new PointF(0, currentTop));
                            }
                            else
                            {
                                textGraphics.DrawString(text, font, brushFore,
                                    new PointF(0, currentTop));
                            }
                        }

                        // Scaling the bitmap also scales the text, which is why the font here does
                        // not change with zoom.
                        g.DrawImage(bitmap, widget.CurrentRectangle);
                    }
                }
            }
        }

        /// <summary>
        /// Divides the unzoomed height by the font size and rounds down to a whole number of lines.
        /// </summary>
        private int CountMaxVisibleLines(Widget widget)
        {
            double result = widget.OriginalRectangle.Height / widget.GetFontSize();

            return (int)Math.Floor(result);
        }

        /// <summary>
        /// Builds one line per item name, padded with spaces or cut off to exactly the number of
        /// lines that fit. Example: items A and B with room for 4 lines give "A", "B", " ", " "
        /// joined by newlines. A null or blank text gives an empty string.
        /// </summary>
        private string GetMultilineDisplayString(Widget widget, string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }

            List<string> lines = new List<string>();

            foreach (NamedValue item in _items)
            {
                lines.Add(item.Name);
            }

            int countMaxVisibleLines = CountMaxVisibleLines(widget);

            // Lines that are only a space keep the line count fixed when the list is shorter than
            // the box.
            while (lines.Count < countMaxVisibleLines)
            {
                lines.Add(" ");
            }

            string result = string.Empty;

            // Only the lines that fit are used, and no newline follows the last one.
            for (int i = 0; i < countMaxVisibleLines; i++)
            {
                result += lines[i];
                if (i + 1 < countMaxVisibleLines)
                {
                    result += Environment.NewLine;
                }
            }

            return result;
        }
    }
}
