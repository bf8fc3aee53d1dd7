/*
 * Wraps a text overlay value and one reusable TextOverlay control as a form field that can be
 * loaded, drawn at any zoom, hit-tested, edited live and snapshotted for undo. ReadFromPDFField
 * takes a TextOverlayValue, moves its location into unzoomed page-independent terms, detaches it
 * from its page and builds one widget. DrawOnForm reattaches the value to the current page and
 * zoom on each paint, and paints through the control unless that control is being moved or shown
 * live. GetWinFormsControl hands out the shared control and sets RealUserControl;
 * GetWinFormsControlValue reads the edit back and clears it.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using PDFEditor;
using PDFEditor.PDFViewer;
using PDFEditor.PDFViewer.FormFields;
using PDFEditor.PDFViewer.ImageOverlay;
using PDFEditor.PDFViewer.MainView;
using PDFEditor.PDFViewer.TextOverlay;
using PDFEditor.PDFViewer.UndoRedo;
using System.Windows.Forms;


namespace PDFEditor.PDFViewer.FormFields
{
	public class FieldTextOverlay: IField, IDisposable, IStateAware
	{
		/// <summary>
		/// One control serves both for painting in DrawOnForm and as the live editing control; it
		/// is created in the constructor and released by Dispose.
		/// </summary>
		TextOverlay.TextOverlay _uc;
		/// <summary>
		/// Stays null until Value is set or ReadFromPDFField runs, and most members dereference it
		/// without a check.
		/// </summary>
		TextOverlayValue _value;
		List<Widget> _widgets;
		string _name;

		#region "undo/redo"

		/// <summary>
		/// Snapshots the field for undo, storing the location relative to the page's
		/// OriginalLeft/OriginalTop so it does not depend on zoom. For example,
		/// UserSelectedLocation (150,220) with OriginalLeft 50 and OriginalTop 20 gives (100,200);
		/// fractions are truncated by the int cast. Without a page the raw location is kept.
		/// </summary>
		public object GetCurrentState()
		{
			ExtraFieldState state = new ExtraFieldState();
			TextOverlayValue val = _value;
			state.HorizontalStretchFactor = val.ImageWidthStretchFactor;
			state.VerticalStretchFactor = val.ImageHeightStretchFactor;
			if (_value.ContainerPage != null) {
				double x = val.UserSelectedLocation.X - _value.ContainerPage.OriginalLeft;
				double y = val.UserSelectedLocation.Y - _value.ContainerPage.OriginalTop;
				state.LocationInUnZoomedPage = new Point((int) x, (int) y);
			} else {
				state.LocationInUnZoomedPage = val.UserSelectedLocation;
			}
			state.Angle = val.Angle;
			state.Text = val.Textbehind;
			state.StyleSettings = val.StyleSettings;
			return state;
		}

		/// <summary>
		/// Restores the field to the given state.
		/// </summary>
		public void SetCurrentState(object state)
		{
			// Auto-size is suspended so the control does not resize after every property set
			// below; ResumeAutoSize at the end applies the result once.
			_uc.SuspendAutoSize();

			_value.Angle = ((ExtraFieldState) state).Angle;
			_value.Textbehind = ((ExtraFieldState) state).Text;
			Point location = ((ExtraFieldState) state).LocationInUnZoomedPage;
			// Scales the stored location by the current zoom and adds the padding set in
			// DrawOnForm: zoom 2, location (100,200) and padding (10,5) give (210,405).
			double x = _value.ZoomLevel * location.X + _value.PaddingLeft;
			double y = _value.ZoomLevel * location.Y + _value.PaddingTop;
			_value.RememberThisLocation(new Point((int) x, (int) y));

			// Rebuilds the drawn location from the location just remembered, at the current zoom.
			_value.RecalcLocation(_value.ZoomLevel);
			_value.StyleSettings = ((ExtraFieldState) state).StyleSettings;
			_value.ImageWidthStretchFactor = ((ExtraFieldState) state).HorizontalStretchFactor;
			_value.ImageHeightStretchFactor = ((ExtraFieldState) state).VerticalStretchFactor;

			_uc.ResumeAutoSize();
		}

		/// <summary>
		/// Compares field by field and returns on the first difference; the location is rebuilt
		/// exactly as in GetCurrentState so that a snapshot of an unmoved field compares equal.
		/// </summary>
		public bool IsChanged(object oldState)
		{
			ExtraFieldState oldExtraState = (ExtraFieldState) oldState;
			TextOverlayValue val = _value;
			if (oldExtraState.HorizontalStretchFactor != val.ImageWidthStretchFactor) {
				return true;
			}
			if (oldExtraState.VerticalStretchFactor != val.ImageHeightStretchFactor) {
				return true;
			}
			if (oldExtraState.Angle != val.Angle) {
				return true;
			}
			if (oldExtraState.Text != val.Textbehind) {
				return true;
			}
			if (oldExtraState.StyleSettings != val.StyleSettings) {
				return true;
			}
			if (_value.ContainerPage != null) {
				double x = val.UserSelectedLocation.X - _value.ContainerPage.OriginalLeft;
				double y = val.UserSelectedLocation.Y - _value.ContainerPage.OriginalTop;
				Point oldLocation = new Point((int) x, (int) y);
				if (oldExtraState.LocationInUnZoomedPage != oldLocation) {
					return true;
				}
			} else if (oldExtraState.LocationInUnZoomedPage != val.UserSelectedLocation) {
				return true;
			}
			return false;
		}
		#endregion /* undo/redo */

		/// <summary>
		/// Only the control exists after construction; _value and _widgets stay null until
		/// ReadFromPDFField or the setters run.
		/// </summary>
		public FieldTextOverlay()
		{
			_uc = new TextOverlay.TextOverlay();
		}

		#region "IField interface"
		public EFieldType FieldType
		{
			get	{ return EFieldType.TextOverlay; }
		}

		public List<Widget> Widgets {
			get { return _widgets; }
			set { _widgets = value; }
		}

		public string Name {
			get { return _name; }
			set { _name = value; }
		}

		public object Value {
			get { return _value; }
			set { _value = (TextOverlayValue) value; }
		}

		/// <summary>
		/// MaxLength, Multiline, MappingName and IsPassword are not supported by this field and
		/// throw on both get and set.
		/// </summary>
		public int MaxLength {
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		public bool Multiline {
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		public string MappingName {
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		public bool IsPassword {
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		/// <summary>
		/// The field must be a TextOverlayValue, or the cast throws; the widget list is replaced,
		/// so earlier widgets are dropped without being disposed.
		/// </summary>
		public void ReadFromPDFField(object field, int pageNumber)
		{
			Widgets = new List<Widget>();
			_value = (TextOverlayValue) field;
			double saveLevel;

			if (_value.ContainerPage != null) {
				// The zoom is forced to 1 so RememberThisLocation stores unzoomed coordinates,
				// then restored.
				saveLevel = _value.ZoomLevel;
				_value.ZoomLevel = 1;
				_value.RememberThisLocation(new Point((int) (_value.UserSelectedLocation.X + _value.ContainerPage.OriginalX - 
					                                  _value.ContainerPage.OriginalLeft),
					(int) (_value.UserSelectedLocation.Y + _value.ContainerPage.OriginalY - _value.ContainerPage.OriginalTop)));
				_value.ZoomLevel = saveLevel;
			}
			// Clearing the page makes the first DrawOnForm re-derive the location from the
			// widget's in-page rectangle.
			_value.ContainerPage = null;
			_uc.SuspendAutoSize();
			_uc.Value = _value;
			_uc.StyleSettings = _value.StyleSettings;
			_uc.TextBehind = _value.Textbehind;
			_uc.ResumeAutoSize();
			
			WidgetTextOverlay widget = new WidgetTextOverlay();
			widget.RootField = this;
			widget.PageNumber = pageNumber;
			// OriginalRectangle starts at Location and OriginalInPageRectangle at
			// UserSelectedLocation; both take their size from the value's Rectangle.
			widget.OriginalRectangle = new Rectangle(_value.Location.X, _value.Location.Y, _value.Rectangle.Width,
				                           _value.Rectangle.Height);
			widget.OriginalInPageRectangle = new Rectangle(_value.UserSelectedLocation.X, _value.UserSelectedLocation.Y, 
				                                 _value.Rectangle.Width, _value.Rectangle.Height);
			this.Widgets.Add(widget);
		}

		/// <summary>
		/// Runs on each paint and writes padding, zoom, widget, page and slack into the single
		/// shared value, so with several widgets the last one's settings remain.
		/// </summary>
		public void DrawOnForm(Graphics g, double zoomLevel, Rectangle movingSlack, 
			Zoomable containerPage, bool fillMode)
		{
			if (this.Widgets == null)
				return;
	
			Zoomable zoomWidget;
			for (int i = 0; i < Widgets.Count; i++) {
				Widget widget = Widgets[i];
				Rectangle r = widget.OriginalRectangle;
				// Anchors the Zoomable at the page origin with the widget's offset from it, so
				// GetDrawingRectangle scales both offset and size by the zoom.
				zoomWidget = new Zoomable(containerPage.OriginalX, containerPage.OriginalY, r.Width, r.Height, 
					r.Left - (double) containerPage.OriginalX, r.Top - (double) containerPage.OriginalY);
				_value.PaddingLeft = containerPage.OriginalX;
				_value.PaddingTop = containerPage.OriginalY;
				widget.CurrentRectangle = zoomWidget.GetDrawingRectangle(zoomLevel);
				_value.ZoomLevel = zoomLevel;
				widget.ContainerPage = containerPage;
				_value.Widget = widget;
				// True on the first draw after ReadFromPDFField, which cleared the page.
				if (_value.ContainerPage == null) {
					//page without text, yet
					_value.ZoomLevel = 1;
					_value.RememberThisLocation(new Point((int) (containerPage.OriginalX + containerPage.OriginalLeft + 
						widget.OriginalInPageRectangle.X),
						(int) (containerPage.OriginalY + containerPage.OriginalTop + widget.OriginalInPageRectangle.Y)));
					_value.ZoomLevel = zoomLevel;
				}
				_value.ContainerPage = containerPage;
				_value.RecalcLocation(zoomLevel);
				_value.MovingSlack = movingSlack;
				// Painting is skipped while the control is dragged or is live on the form, so the
				// overlay is not drawn twice.
				if (!_uc.UserMovingControl && !_value.RealUserControl) {
					_uc.DrawOnPage(g, _value, movingSlack);
				}
			}
		}

		private void DrawWidget(Widget widget, Graphics g, double zoomLevel)
		{
		}



		/// <summary>
		/// Hit-tests against the value's current Location and the zoomed full control size from
		/// TextOverlayPieces, not the widget rectangle; on a hit the page is attached to the
		/// widget, on a miss the out widget is reset to null.
		/// </summary>
		public bool IsAnyWidgetImageClicked(Point point, double zoomLevel, Zoomable containerPage, out Widget widget)
		{
			widget = null;
			if (Widgets == null)
				return false;
			for (int i = 0; i < Widgets.Count; i++) {
				widget = Widgets[i];
				TextOverlayPieces pieces = TextOverlayPieces.ForControlInitialization(_value);
				Rectangle r;
				Point actualLocation = _value.Location;
				r = new Rectangle(new Point(actualLocation.X, _value.Location.Y), pieces.FullControlZoomedSize);

				if (r.Contains(point)) {
					widget.ContainerPage = containerPage;
					return true;
				}
			}
			widget = null;
			return false;
		}

		/// <summary>
		/// Throws when the widget belongs to another field; setting RealUserControl stops
		/// DrawOnForm from painting until GetWinFormsControlValue clears it.
		/// </summary>
		public Control GetWinFormsControl(Widget widget)
		{
			if (widget.RootField != this) {
				throw new InvalidOperationException("Wrong widget/field match");
			}
			TextOverlay.TextOverlay uc = _uc;
			uc.Visible = true;
			uc.Value = _value;
			uc.StyleSettings = _value.StyleSettings;
			uc.Location = _value.Location;
			_value.RealUserControl = true;
			_value.Widget = widget;
			uc.InitCursor();
			return uc;
		}


		/// <summary>
		/// A control that is not a TextOverlay leaves uc null, and reading its Value then throws
		/// NullReferenceException.
		/// </summary>
		public object GetWinFormsControlValue(Control control)
		{
			TextOverlay.TextOverlay uc = control as TextOverlay.TextOverlay;
			// The flag is cleared on the old value before _value is replaced by the control's
			// value.
			_value.RealUserControl = false;

			_value = (TextOverlayValue) uc.Value;
			_value.StyleSettings = uc.StyleSettings;
			_value.Textbehind = uc.TextBehind;
			_uc.TextBehind = _value.Textbehind; //some strange wiring order....
			_uc.Value = _value;
			// The text is also pushed to the control's client, so the next painted state matches
			// the edit.
			_uc.TextOverlayClient.TextBehind = _value.Textbehind;
			return _value;
		}

		/// <summary>
		/// Stored on the value, so this throws while _value is null.
		/// </summary>
		public int ZIndex
		{
			get { return _value.ZIndex; }
			set { _value.ZIndex = value; }
		}

		#endregion

		#region "Dispose pattern"
		/// <summary>
		/// Implements IDisposable.
		/// Do not make this method virtual.
		/// A derived class should not be able to override this method.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// This object will be cleaned up by the Dispose method.
			// Therefore, you should call GC.SupressFinalize to
			// take this object off the finalization queue 
			// and prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize(this);
		}

		// Use C# destructor syntax for finalization code.
		// This destructor will run only if the Dispose method 
		// does not get called.
		// It gives your base class the opportunity to finalize.
		// Do not provide destructors in types derived from this class.
		~FieldTextOverlay()
		{
			// Do not re-create Dispose clean-up code here.
			// Calling Dispose(false) is optimal in terms of
			// readability and maintainability.
			Dispose(false);
		}

		// Dispose(bool disposing) executes in two distinct scenarios.
		// If disposing equals true, the method has been called directly
		// or indirectly by a user's code. Managed and unmanaged resources
		// can be disposed.
		// If disposing equals false, the method has been called by the 
		// runtime from inside the finalizer and you should not reference 
		// other objects. Only unmanaged resources can be disposed.
		protected virtual void Dispose(Boolean disposing)
		{
			// Only the managed control is released, and only on the explicit Dispose path; the
			// finalizer path does nothing.
			if (disposing) {
				DisposeRealControl();
			}
		}

		protected void DisposeValue()
		{
			// Disposes the widget attached to the value and clears the reference, so a second call
			// does nothing.
			if (_value.Widget != null) {
				_value.Widget.Dispose();
				_value.Widget = null;
			}
		}

		protected void DisposeRealControl()
		{
			// Nulling the field after disposing makes a repeated Dispose a no-op.
			if (_uc != null) {
				_uc.Dispose();
				_uc = null;
			}
		}

		protected void DisposeWidgets()
		{
			if (_widgets != null) {
				// Each non-null widget is disposed and its slot nulled; the list itself keeps its
				// count, holding null entries.
				for (int i = 0; i < _widgets.Count; i++) {
					if (_widgets[i] != null) {
						_widgets[i].Dispose();
						_widgets[i] = null;
					}
				}
			}
		}
		#endregion
	}
}
