using PDFEditor.PDFViewer.FormFields;
using O2S.Components.PDF4NET.Annotations;
using O2S.Components.PDF4NET.Forms;
using O2S.Components.PDF4NET;
using System.Collections.Generic;

using System.Drawing;
using System.Windows.Forms;
using PDFEditor.PDFViewer.MainView;

namespace PDFEditor.PDFViewer.FormFields
{
	/// <summary>
	/// A base class for PDF form fields
	/// </summary>
	public abstract class FieldBase : IField, System.IDisposable, IStateAware
	{
		// Constructor
		protected FieldBase()
		{
			// Until a subclass sets _pdfFieldType, ReadFromPDFField only accepts fields whose type
			// is Unknown.
			_fieldType = EFieldType.Unknown;
			_pdfFieldType = PDFFieldType.Unknown;
		}

		// The type of the field
		protected EFieldType _fieldType;

		public EFieldType FieldType { get { return _fieldType; } }
		/// <summary>
		/// An array of widgets - representatives of the actual field
		/// </summary>
		protected List<Widget> _widgets;

		/// <summary>
		/// The widgets of the field
		/// </summary>
		public List<Widget> Widgets
		{
			get { return _widgets; }
			set { _widgets = value; }
		}

		/// <summary>
		/// The name of the field
		/// </summary>
		protected string _name;

		/// <summary>
		/// The name of the field
		/// </summary>
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// The value of the field
		/// </summary>
		protected object _value;

		/// <summary>
		/// The value of the field
		/// </summary>
		public object Value
		{
			get { return _value; }
			set { _value = value; }
		}

		/// <summary>
		/// The max lngth of the filed
		/// </summary>
		protected int _maxLength;
		public int MaxLength
		{
			get
			{
				return _maxLength;
			}
			set
			{
				_maxLength = value;
			}
		}

		/// <summary>
		/// Is multiline
		/// </summary>
		protected bool _multiline;

		public bool Multiline
		{
			get
			{
				return _multiline;
			}
			set
			{
				_multiline = value;
			}
		}

		/// <summary>
		/// Mapping name
		/// </summary>
		protected string _mappingName = string.Empty;
		public string MappingName
		{
			get
			{
				return _mappingName;
			}
			set
			{
				_mappingName = value;
			}
		}

		/// <summary>
		/// Is password ?
		/// </summary>
		protected bool _isPassword;
		public bool IsPassword
		{
			get
			{
				return _isPassword;
			}
			set
			{
				_isPassword = value;
			}
		}

		// A template - to know how to breakdown the base object
		protected PDFFieldType _pdfFieldType = PDFFieldType.Unknown;

		// Draws the widget on screen.
		protected abstract void DrawWidget(Widget widget, 
											Graphics g, 
											double zoomLevel, 
											Rectangle movingSlack,
											Zoomable containerPage,
											bool fillMode);

		#region Winform control lifecycle
		/// <summary>
		/// A mechanism used to destroy the winform control and take the current value out
		/// </summary>
		protected virtual void OnDestroyWinformControl()
		{
			_realUserControl = null;
		}

		/// <summary>
		/// A mechanism used to create the winform control
		/// </summary>
		/// <param name="widget"></param>
		protected virtual void OnCreateWinformControl(Widget widget)
		{
			_realUserControl = widget;
		}
		#endregion

		#region Read and Write from the pdf file
		/// <summary>
		/// This function will update from the pdf form object
		/// </summary>
		/// <param name="fieldObject"></param>
		public virtual void ReadFromPDFField(object fieldObject, int pageNumber)
		{
			PDFField pdfField;

			if (fieldObject is PDFField)
			{
				pdfField = (PDFField)fieldObject;
			}
			else
			{
				// Anything that is not a PDFField is ignored, and the current widgets are kept as
				// they are.
				return;
			}

			// Check if we are the correct type to interpret this field, else return
			if (pdfField.Type != _pdfFieldType)
				return;

			// Dispose widgets only when a field is supposed to be read again.
			DisposeWidgets();

			// A fresh list on every read, so reading the same field twice never duplicates
			// widgets.
			_widgets = new List<Widget>();

			// Field-level data is read before any widget, so ReadFieldWidget can rely on it.
			ReadFieldObject(pdfField);
			
			for (int i = 0; i < pdfField.Widgets.Count; i++)
			{
				Widget widget = ReadFieldWidget(pdfField, pdfField.Widgets[i]);

				// Skipped widgets leave gaps, because Index follows the PDF widget position i
				// rather than the list position.
				if (widget != null)
				{
					widget.OriginalRectangle = CalculateOriginalRectangle(pdfField.Widgets[i]);
					// Both start as the in-page rectangle. DrawOnForm later overwrites
					// OriginalRectangle with the page offset added, while OriginalInPageRectangle
					// stays the fixed base.
					widget.OriginalInPageRectangle = CalculateOriginalRectangle(pdfField.Widgets[i]);
					widget.PageNumber = pageNumber;
					widget.Index = i;

					_widgets.Add(widget);
				}
			}
		}

		/// <summary>
		/// This function will read a pdf field and convert it into widget
		/// </summary>
		/// <param name="field"></param>
		/// <param name="fieldWidget"></param>
		/// <returns></returns>
		protected abstract void ReadFieldObject(PDFField field);
		protected abstract Widget ReadFieldWidget(PDFField field, PDFFieldWidget fieldWidget);
		#endregion
		
		public void DrawOnForm(Graphics g, 
							   double zoomLevel, 
							   Rectangle movingSlack,
							   Zoomable containerPage,
							   bool fillMode)
		{
			// The zoom is stored even when there are no widgets. It stays 1.0 until the first
			// draw.
			_zoomLevel = zoomLevel;

			if (_widgets == null)
				return;

			for (int i = 0; i < _widgets.Count; i++)
			{
				UpdateOriginalRectangle(_widgets[i], containerPage);

				// The widget being edited gets its live control repositioned instead of being
				// painted.
				if (_realUserControl == null || _widgets[i] != _realUserControl)
				{
					DrawWidget(_widgets[i], g, zoomLevel, movingSlack, containerPage, fillMode);
				}
				else
				{
					UpdateControl(_widgets[i], g, zoomLevel, movingSlack, containerPage);
				}
			}
		}

			
		protected double _zoomLevel = 1.0f;

		public bool IsAnyWidgetImageClicked(Point point, double zoomLevel, Zoomable containerPage, out Widget widget)
		{
			widget = null;

			if (_widgets == null)
				return false;

			for (int i = 0; i < _widgets.Count; i++)
			{
				// The first widget in list order that contains the point wins.
				if (GetWidgetClickDetectionRectangle(_widgets[i]).Contains(point))
				{
					widget = _widgets[i];

					return true;
				}
			}

			widget = null;

			return false;
		}

		protected Widget _realUserControl;

		/// <summary>
		/// Create real control
		/// </summary>
		/// <param name="widget"></param>
		/// <returns></returns>
		public Control GetWinFormsControl(Widget widget)
		{
			// A widget from another field would make this field edit state it does not own.
			if (widget.RootField != this)
				throw new System.InvalidOperationException("Wrong widget/field match");

			Control control = PrepareWinformsControl(widget);

			// From here on DrawOnForm routes this widget to UpdateControl instead of DrawWidget.
			OnCreateWinformControl(widget);

			return control;
		}

		public object GetWinFormsControlValue(Control control)
		{
			// The value must be read first, because OnDestroyWinformControl clears the edited
			// widget and drawing returns to DrawWidget.
			object obj = ReadWinformsControlValue(control);

			OnDestroyWinformControl();

			return obj;
		}

		protected abstract void UpdateControl(Widget widget, 
											Graphics g,
											double zoomLevel,
											Rectangle movingSlack,
											Zoomable containerPage);

		/// <summary>
		/// Prepare the actual control to be placed on the form
		/// </summary>
		/// <param name="widget"></param>
		/// <returns></returns>
		protected abstract Control PrepareWinformsControl(Widget widget);

		/// <summary>
		/// Read the control's value to place back into the widget/field
		/// </summary>
		/// <param name="control"></param>
		/// <returns></returns>
		protected abstract object ReadWinformsControlValue(Control control);

		protected virtual Rectangle GetWidgetClickDetectionRectangle(Widget widget)
		{
			return widget.CurrentRectangle;
		}

		#region IStateAware Members

		/// <summary>
		/// By default there is no state to save, and IsChanged reports no change.
		/// </summary>
		public virtual object GetCurrentState()
		{
			return null;
		}

		public virtual void SetCurrentState(object state)
		{
		}


		public virtual bool IsChanged(object oldState)
		{
			return false;
		}

		#endregion
		
		#region Position and sizing

		// The z-coordinate of this field on the page (used for keeping the whot of what is clicked)
		private int _zIndex;

		protected Rectangle CalculateCurrentRectangle(Widget widget, double zoomLevel, int leftPadding, int topPadding)
		{
			Zoomable z = new Zoomable(
				leftPadding,
				topPadding,
				widget.OriginalRectangle.Width,
				widget.OriginalRectangle.Height,
				widget.OriginalRectangle.Left,
				widget.OriginalRectangle.Top);

			// The drawing rectangle is derived from the unzoomed size and position, the padding
			// and the zoom.
			return z.GetDrawingRectangle(zoomLevel);
		}

		protected virtual Rectangle CalculateOriginalRectangle(PDFFieldWidget fieldWidget)
		{
			// The casts truncate toward zero, so X 10.7 becomes 10 and Width 20.9 becomes 20.
			int x = (int)fieldWidget.Rectangle.X;
			int y = (int)fieldWidget.Rectangle.Y;
			int width = (int)fieldWidget.Rectangle.Width;
			int height = (int)fieldWidget.Rectangle.Height;

			return new Rectangle(x, y, width, height);
		}

		protected void UpdateOriginalRectangle(Widget widget, Zoomable containerPage)
		{
			// This is recomputed from the in-page base on every draw, so a moved page is followed.
			// For example, in-page X 50 on a page with OriginalLeft 100 gives 150.
			widget.OriginalRectangle = new Rectangle(
				(int)(widget.OriginalInPageRectangle.X + containerPage.OriginalLeft),
				(int)(widget.OriginalInPageRectangle.Y + containerPage.OriginalTop),
				widget.OriginalInPageRectangle.Width,
				widget.OriginalInPageRectangle.Height
				);
		}

		/// <summary>
		/// The z-coordinate of this field on the page (used for keeping the numbers of what is clicked)
		/// </summary>
		public int ZIndex
		{
			get { return _zIndex; }
			set { _zIndex = value; }
		}
		#endregion

		#region Disposing
		public void Dispose()
		{
			Dispose(true);
			// Dispose(true) has already run, so the finalizer must not run it again with false.
			System.GC.SuppressFinalize(this);
		}

		~FieldBase()
		{
			Dispose(false);
		}

		protected virtual void Dispose(bool disposing)
		{
		}

		protected void DisposeRealControl()
		{
		}

		protected void DisposeWidgets()
		{
		}
		#endregion
	}
}
