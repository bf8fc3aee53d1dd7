using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using O2S.Components.PDF4NET.Forms;
using O2S.Components.PDF4NET.Graphics;
using PDFEditor.PDFViewer.MainView;
using O2S.Components.PDF4NET.Graphics.Shapes;
using PDFEditor.PDFViewer.FormFillCustomized;

namespace PDFEditor.PDFViewer.FormFields
{
	//ComboBox(choice), Choice
	public class FieldCombobox : FieldBase
	{

		/// <summary>
		/// Pairs the display text with the stored value; ToString returns Name so the combo box
		/// shows the display text.
		/// </summary>
		private struct NamedValue
		{
			public string Name { get; set; }
			public string Value { get; set; }
			public override String ToString()
			{
				return Name;
			}
		}

		private List<NamedValue> _items;

		private CustomCombobox _combobox = new CustomCombobox();

		public override object GetCurrentState()
		{
			return Value;
		}

		public override void SetCurrentState(object state)
		{
			Value = state;
			int selectedIndex = -1;
			// DropDownList style keeps the user to the listed options, so Value always comes from
			// an item once the user picks one.
			_combobox.DropDownStyle = ComboBoxStyle.DropDownList;
			for (int i = 0; i < _items.Count; i++)
			{
				// Matching is by option Value; if several options share it, the last one wins, and
				// no match leaves index -1, which clears the selection.
				if (Value.ToString() == _items[i].Value)
				{
					selectedIndex = i;
				}
			}
			_combobox.SelectedIndex = selectedIndex;
		}

		public override bool IsChanged(object oldState)
		{
			string currentValue = Value.ToString();
			string oldValue = oldState.ToString();
			// Compared as strings, so states whose ToString results are equal count as unchanged.
			return oldValue != currentValue;
		}

		public FieldCombobox() : base()
		{
			_fieldType = EFieldType.Combobox;
			_pdfFieldType = PDFFieldType.Choice;
		}

		protected override void ReadFieldObject(PDFField field)
		{
			this.Name = field.Name;
			this.Value = field.Value;

			PDFDropDownListField cboField = (PDFDropDownListField)field;
			this.MappingName = cboField.MappingName;

			_items = new List<NamedValue>();
			foreach (PDFListItem item in cboField.Items)
			{
				NamedValue nameValue = new NamedValue();
				nameValue.Name = item.Name;
				nameValue.Value = item.Value;
				_items.Add(nameValue);
			}
		}

		protected override Widget ReadFieldWidget(PDFField field, PDFFieldWidget fieldWidget)
		{
			// Hidden and NoView widgets get no editor widget; a null return means nothing is laid
			// out for them.
			if (fieldWidget.VisibilityStatus == PDFFieldWidgetVisibilityStatus.Hidden || fieldWidget.VisibilityStatus == PDFFieldWidgetVisibilityStatus.NoView)
			{
				return null;
			}

			WidgetCombobox widget = new WidgetCombobox();
			widget.RootField = this;

			widget.ReadFontSize(fieldWidget.Font);
			widget.ReadFontStyle(fieldWidget.Font);
			widget.ReadFontFamily(fieldWidget.Font);

			widget.OriginalRectangle = CalculateOriginalRectangle(fieldWidget);
			widget.VisibleLines = (float)(1.0 * widget.OriginalRectangle.Height / widget.GetFontSize());

			widget.CurrentRectangle = CalculateCurrentRectangle(widget, 1.0, 0, 0);

			PDFDropDownListWidget cboWidget = (PDFDropDownListWidget)fieldWidget;

			return widget;
		}

		protected override object ReadWinformsControlValue(Control control)
		{
			// The list holds NamedValue items, so the stored field value is the option's Value,
			// not the Name shown to the user. With nothing selected the field is left empty.
			if ((control as CustomCombobox).SelectedItem == null)
			{
				return "";
			}
			return ((NamedValue)(control as CustomCombobox).SelectedItem).Value;
		}

		protected override Control PrepareWinformsControl(Widget widget)
		{
			CustomCombobox combobox = new CustomCombobox();
			combobox.Location = widget.CurrentRectangle.Location;
			combobox.ClientSize = widget.CurrentRectangle.Size;
			combobox.Name = widget.RootField.Name;
			combobox.Text = (string)widget.RootField.Value;
			combobox.Tag = widget.RootField.MappingName;
			combobox.MaxLength = widget.RootField.MaxLength;
			// The open list is five field heights tall, so it grows with the zoomed field.
			combobox.DropDownHeight = 5 * widget.CurrentRectangle.Size.Height;

			combobox.DisplayMember = "Name";
			combobox.ValueMember = "Value";

			int selectedIndex = -1;
			combobox.DropDownStyle = ComboBoxStyle.DropDownList;
			for (int i = 0; i < _items.Count; i++)
			{
				// Same matching rule as SetCurrentState: last match by Value, -1 when none
				// matches.
				if (Value.ToString() == _items[i].Value)
				{
					selectedIndex = i;
				}
				combobox.Items.Add(_items[i]);
			}

			combobox.SelectedIndex = selectedIndex;

			// Each list row is as tall as the field itself.
			combobox.ItemHeight = widget.CurrentRectangle.Size.Height;

			// The last prepared control becomes the one that SetCurrentState and UpdateControl act
			// on.
			_combobox = combobox;
			return combobox;
		}

		private void combobox_DrawItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();
			Brush myBrush = Brushes.Black;
			switch (e.Index)
			{
				case 0:
					myBrush = Brushes.Red;
					break;
				case 1:
					myBrush = Brushes.Orange;
					break;
				case 2:
					myBrush = Brushes.Purple;
					break;
			}

			// Draw the text
			if (e.Index == -1) return;
			e.Graphics.DrawString(((ComboBox)sender).Items[e.Index].ToString(), e.Font, myBrush, e.Bounds, StringFormat.GenericDefault);

			// If the ComboBox has focus, draw a focus rectangle around the selected item.
			e.DrawFocusRectangle();
		}

		protected override void UpdateControl(Widget widget, Graphics g, double zoomLevel, Rectangle movingSlack, Zoomable containerPage)
		{
			// A non-string Value becomes null here and is drawn as empty text.
			string strValue = Value as string;

			widget.CurrentRectangle = CalculateCurrentRectangle(widget, zoomLevel, containerPage.OriginalX, containerPage.OriginalY);

			_combobox.Location = new Point(widget.CurrentRectangle.X, widget.CurrentRectangle.Y);
			_combobox.ClientSize = new Size(widget.CurrentRectangle.Width, widget.CurrentRectangle.Height);

			Font font = widget.GetFont();
			try
			{
				using (Font zoomFont = ZoomFont(font, _zoomLevel))
				{
					string displayString = GetMultilineDisplayString(widget, strValue);

					_combobox.Font = FindBestFitFont(g, displayString, font, widget.CurrentRectangle.Size);
				}
			}
			finally
			{
				// The font from GetFont is disposed after use, so each call must return a fresh
				// instance.
				if (font != null) { font.Dispose(); } 
			}
		}

		private Font FindBestFitFont(Widget widget, string text, Font font, Size proposedSize)
		{
			using (Bitmap bmp = new Bitmap(widget.OriginalRectangle.Width, widget.OriginalRectangle.Height))
			{
				using (Graphics g = Graphics.FromImage(bmp))
				{
					return FindBestFitFont(g, text, font, proposedSize);
				}
			}
		}

		private Font ZoomFont(Font font, double zoomLevel)
		{
			return new Font(font.Name, (float)(font.Size * _zoomLevel), font.Style);
		}

		/// <summary>
		/// Finds the biggest font size that the specified string will fit in the proposed size.
		/// This routine measures the string using Graphics.MeasureString, similar to the method used
		/// when actually drawing with Graphics.DrawString.
		/// </summary>
		/// <param name="g">The Graphics the string will be drawn onto.</param>
		/// <param name="text">The string to draw.</param>
		/// <param name="font">The prefered font. This will either be the largest size of this font that will fit, or it will be a smaller FontFamily.</param>
		/// <param name="proposedSize">The space the string must fit into.</param>
		private Font FindBestFitFont(Graphics g, String text, Font font, Size proposedSize)
		{
			// Blank text is replaced by one space so MeasureString returns a real line height and
			// the fit loops have something to measure.
			if (string.IsNullOrWhiteSpace(text)) { text = " "; }
			// Relative step, so sizes move geometrically: 10, 11, 12.1 and so on.
			const float step = 0.1f;


			// Grows by 10% steps while the text fits, otherwise shrinks by 10% steps until it
			// fits; each replaced Font is disposed inside the loop.
			if (FontFits(g, text, font, proposedSize))
			{
				while (FontFits(g, text, font, proposedSize))
				{
					var f = font;
					font = new Font(f.Name, (float)(f.Size * (1 + step)), f.Style);
					f.Dispose();
				}
				// The loop exits on the first size that no longer fits, so one step is undone to
				// return the last fitting size. Example: 10 fits, 11 does not, so 11 × 0.9 = 9.9
				// is returned, and the loop's last instance is disposed.
				Font fitting = new Font(font.Name, (float)(font.Size * (1 - step)), font.Style);
				font.Dispose();
				return fitting;
			}
			else
			{
				while (!FontFits(g, text, font, proposedSize))
				{
					var f = font;
					font = new Font(f.Name, (float)(f.Size * (1 - step)), f.Style);
					f.Dispose();
				}
				// The shrink loop stops at the first size that fits, so the loop's own instance,
				// made after the caller's font was disposed, is returned.
				return font;
			}

		}

		/// <summary>
		/// Utility routine for FindBestFitFont that determines if the given string will fit in the
		/// proposed size and returns the result.
		/// </summary>
		/// <param name="g">The Graphics the string will be drawn onto.</param>
		/// <param name="s">The string to draw.</param>
		/// <param name="font">The font to draw with.</param>
		/// <param name="proposedSize">The space the string must fit into.</param>
		private bool FontFits(Graphics g, String s, Font font, Size proposedSize)
		{
			SizeF size = g.MeasureString(s, font);
			if (size.Height <= proposedSize.Height && size.Width <= proposedSize.Width)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Alpha 100 of 255 makes the field highlight partly transparent over the page.
		/// </summary>
		private static readonly Color COLOR_BACKGROUND = Color.FromArgb(100, 246, 219, 46);
		private static readonly Color COLOR_FORE = Color.Black;
		protected override void DrawWidget(Widget widget, Graphics g, double zoomLevel, Rectangle movingSlack, Zoomable containerPage, bool fillMode)
		{
			widget.CurrentRectangle = CalculateCurrentRectangle(widget, zoomLevel, containerPage.OriginalX, containerPage.OriginalY);
			string strValue = Value as string;
			using (Font font = widget.GetFont())
			{
				using (StringFormat format = new StringFormat())
				{
					format.Alignment = ((WidgetCombobox)widget).GetStringAlignment();
					format.LineAlignment = StringAlignment.Center;

					using (Bitmap bmp = new Bitmap(widget.OriginalRectangle.Width, widget.OriginalRectangle.Height))
					{
						using (Graphics gPlus = Graphics.FromImage(bmp))
						{
							using (Brush brushBackground = new SolidBrush(COLOR_BACKGROUND))
							{
								gPlus.FillRectangle(brushBackground, new Rectangle(0, 0, bmp.Width, bmp.Height));
							}
							String displayString = GetMultilineDisplayString(widget, strValue);
							using (Font newFont = FindBestFitFont(g, displayString, font, widget.CurrentRectangle.Size))
							using (Brush brushFore = new SolidBrush(COLOR_FORE))
							{

								// The highlight bitmap is stretched to the zoomed rectangle, then
								// the text is drawn over it with the best-fit font.
								g.DrawImage(bmp, widget.CurrentRectangle);
								g.DrawString(displayString, newFont, brushFore, new RectangleF(widget.CurrentRectangle.Left, widget.CurrentRectangle.Top, widget.CurrentRectangle.Width, widget.CurrentRectangle.Height), format);
							}
						}
					}
				}
			}
		}

		private int CountMaxVisibleLines(Widget widget)
		{
			// A single-line field always shows exactly one line.
			if (!Multiline)
			{
				return 1;
			}
			// Lines that fit the unzoomed height, e.g. height 40 with font size 12 gives 3.33,
			// floored to 3.
			double calculate = (1.0 * (widget.OriginalRectangle.Height)) / widget.GetFontSize();

			return (int)Math.Floor(calculate);
		}

		private string GetMultilineDisplayString(Widget widget, string text)
		{
			if (string.IsNullOrWhiteSpace(text))
			{
				return string.Empty;
			}

			string[] lines = text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

			int maxVisibleLine = CountMaxVisibleLines(widget);
			var visibleLines = new List<string>(lines);

			// Pads with spaces so the output always has exactly maxVisibleLine lines and the text
			// stays vertically placed as in a full field; extra lines beyond that are dropped.
			while (visibleLines.Count < maxVisibleLine)
			{
				visibleLines.Add(" ");
			}
			string displayString = string.Empty;

			for (int i = 0; i < maxVisibleLine; i++)
			{
				displayString += visibleLines[i];
				if (i + 1 < maxVisibleLine)
				{
					displayString += Environment.NewLine;
				}
			}
			return displayString;
		}
	}
}
