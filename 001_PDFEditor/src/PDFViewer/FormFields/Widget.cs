/*
 * Holds the on-screen state of one form field widget: its rectangles in original, current and
 * in-page coordinates, the page it sits on, and the font used to draw it. The Read methods copy
 * style, size and family from a PDF4NET font into protected fields. GetFont turns those fields
 * into a GDI+ Font, while GetPDFFont builds a Helvetica PDF font of the stored size. Explicit
 * disposal also disposes the root field.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using O2S.Components.PDF4NET.Graphics;
using O2S.Components.PDF4NET.PDFGraphicObjects.Primitive;
using O2S.Components.PDF4NET.PDFGraphicObjects;
using O2S.Components.PDF4NET.Graphics.Colors;
using O2S.Components.PDF4NET.PDFGraphicObjects.Primitive.DictionaryValues;
using O2S.Components.PDF4NET.PDFGraphicObjects.Functions;
using O2S.Components.PDF4NET.Graphics.Patterns;
using O2S.Components.PDF4NET.Graphics.Fonts;

namespace PDFEditor.PDFViewer.FormFields
{
	public class Widget : IDisposable
	{
		protected Rectangle _originalRectangle = new Rectangle();
		protected Rectangle _currentRectangle = new Rectangle();
		protected Rectangle _originalInPageRectangle = new Rectangle();
		protected Point _originalRectangleShiftForCurrentPage = new Point();

		protected IField _rootField;

		protected FontStyle _fontStyle = new FontStyle();
		protected float _fontSize = 0;
		/// <summary>
		/// Set only by ReadFontFamily; GetFont passes it unchanged to the Font constructor.
		/// </summary>
		protected string _fontFamily = "";

		/// <summary>
		/// Stays -1 until a page number is assigned through PageNumber.
		/// </summary>
		protected int _pageNumber = -1;

		private PDFEditor.PDFViewer.MainView.Zoomable _containerPage;

		public PDFEditor.PDFViewer.MainView.Zoomable ContainerPage
		{
			get { return _containerPage; }
			set { _containerPage = value; }
		}

		public float FontSize
		{
			get { return _fontSize; }
			set { _fontSize = value; }
		}
		public FontStyle FontStyle
		{
			get { return _fontStyle; }
			set { _fontStyle = value; }
		}

		public IField RootField
		{
			get { return _rootField; }
			set { _rootField = value; }
		}

		private float _visibleLines = 0.00f;

		public Rectangle OriginalRectangle
		{
			get { return _originalRectangle; }
			set { _originalRectangle = value; }
		}

		public Rectangle CurrentRectangle
		{
			get { return _currentRectangle; }
			set { _currentRectangle = value; }
		}

		public Rectangle OriginalInPageRectangle
		{
			get { return _originalInPageRectangle; }
			set { _originalInPageRectangle = value; }
		}

		public Point OriginalRectangleShiftForCurrentPage
		{
			get { return _originalRectangleShiftForCurrentPage; }
			set { _originalRectangleShiftForCurrentPage = value; }
		}


		// Font managment routines
        public void ReadFontStyle(PDFFontBase font)
        {
			// A null font resets the style to Regular, while ReadFontSize and ReadFontFamily keep
			// their earlier values on null.
			FontStyle style = FontStyle.Regular;
			if (font == null)
			{
				this._fontStyle = style;
				return;
			}

			// Each PDF font flag adds one FontStyle bit, so a bold, underlined font gives Bold |
			// Underline.
			if (font.Bold)
				style |= FontStyle.Bold;
			if (font.Italic)
				style |= FontStyle.Italic;
			if (font.Strikethrough)
				style |= FontStyle.Strikeout;
			if (font.Underline)
				style |= FontStyle.Underline;

			this._fontStyle = style;
        }
        public void ReadFontSize(PDFFontBase font)
        {
			if (font == null)
				return;
			_fontSize = (float)font.Size;
        }
        public void ReadFontFamily(PDFFontBase font)
        {
			if(font == null)
				return;
			// Any font that is not a PDFFont falls back to the Helvetica family.
			if (!(font is PDFFont))
			{
				_fontFamily = "Helvetica";
				return;
			}
			PDFFontFace face = (font as PDFFont).FontFace;
			// A face outside the five listed cases leaves _fontFamily unchanged.
			switch (face)
			{
				case PDFFontFace.Courier:
					_fontFamily = "Courier";
					break;
				case PDFFontFace.Helvetica:
					_fontFamily = "Helvetica";
					break;
				case PDFFontFace.Symbol:
					_fontFamily = "Symbol";
					break;
				case PDFFontFace.TimesRoman:
					_fontFamily = "TimesRoman";
					break;
				case PDFFontFace.ZapfDingbats:
					_fontFamily = "ZapfDingbats";
					break;
			}
        }

		public PDFFont GetPDFFont()
		{
			return new PDFFont(PDFFontFace.Helvetica, _fontSize);
		}

		public Font GetFont()
		{
			// A zero size is replaced by 10 and stored, so later GetFontSize calls also return 10.
			if (_fontSize == 0f)
				_fontSize = 10f;
			
			// The clone outlives the using block that disposes the original, so the caller
			// receives a live Font and must dispose it.
			using (Font font = new Font(_fontFamily, _fontSize, _fontStyle))
			{
				return (Font)font.Clone();
			}
		}
        public void SetFontSize(float size)
        {
			this._fontSize = size;
        }
        public float GetFontSize()
        {
			return this._fontSize;
        }

		public float VisibleLines
		{
			get { return _visibleLines; }
			set { _visibleLines = value; }
		}

		public int PageNumber
		{
			get { return _pageNumber; }
			set { _pageNumber = value; }
		}

		public int Index;

		#region IExtarControl implementation

		protected bool _isExtraControl = false;


		/// <summary>
		/// Declares that this control is created by PDF editor only.
		/// It is extra control and isn't associated with PDF document
		/// </summary>
		public bool IsExtraControl
		{
			get
			{
				return _isExtraControl;
			}
			set
			{
				_isExtraControl = value;
			}
		}
		#endregion IExtraControl implementation

		#region IDisposable implementation
		/// <summary>
		/// Destructor. Called if user didn't call Dispose.
		/// </summary>
		~Widget()
		{
			Dispose(false);
		}

		/// <summary>
		/// Public implementation of Dispose pattern callable by consumers.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// The finalizer is not needed once the root field has been released here.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Protected implementation of Dispose pattern.
		/// </summary>
		/// <param name="disposing">When true, a Dispose method call, when false,
		///<para>a finalizer call.</para></param>
		protected virtual void Dispose(bool disposing)
		{
			// The root field is disposed only on the explicit path, so the finalizer path touches
			// no managed objects. Clearing the reference makes a second Dispose call skip it.
			if (disposing)
			{
				// Dispose of resources held by this instance.
				if (_rootField != null)
				{
					_rootField.Dispose();
					_rootField = null;
				}
			}
		}
		#endregion
	}
}
