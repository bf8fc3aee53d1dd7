/*
 * Defines the kinds of form field and the contract that each field implements. An IField loads
 * itself from a PDF field object for a given page and paints its widgets onto a zoomed page. It
 * hit-tests widget images at a point and returns the widget that was hit. It also maps a widget to
 * a WinForms control and reads a value back from that control. Through IStateAware it can
 * snapshot, restore and compare its state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using PDFEditor.PDFViewer.MainView;
using System.Windows.Forms;
using PDFEditor.PDFViewer.TextOverlay;

namespace PDFEditor.PDFViewer.FormFields
{
    public enum EFieldType
    {
        Unknown,
        Textbox,
        Checkbox,
        Watermark,
        Signature,
        Radiobox,
        TextOverlay,
        RadioCheckbox,
        Combobox,
        Listbox
    }

    public interface IField : IDisposable, IStateAware
    {
        EFieldType FieldType { get;}
        List<Widget> Widgets { get; set;}
        string Name { get; set;}
        object Value { get; set;}
        int MaxLength { get; set;}
        bool Multiline { get; set;}
        string MappingName { get; set;}
        bool IsPassword { get; set;}
        void ReadFromPDFField(object field, int page);
        void DrawOnForm(Graphics g, double zoomLevel, Rectangle movingSlack, Zoomable containerPage, bool fillMode);
        bool IsAnyWidgetImageClicked(Point point, double zoomLevel, Zoomable containerPage, out Widget widget);
        Control GetWinFormsControl(Widget widget);
        object GetWinFormsControlValue(Control control);
        int ZIndex { get; set;}
    }
}
