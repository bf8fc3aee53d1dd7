/*
 * One thumbnail tile. It draws from an IFileReader into its Rectangle, holds content and selected
 * item indexes, and can try to fit a container or be moved to a new top.
 */
using System;
using System.Drawing;
using PDFEditor.PDFViewer.IO;

namespace PDFEditor.PDFViewer.MainView
{
    public interface ITileThumbnail : IDisposable
    {
        void Draw(Graphics g, IFileReader graphicReader, bool queryImages);

        Rectangle Rectangle { get;set;}
        int ContentItemIndex { get;set;}
        int SelectedItemIndex { get;set;}

        void TryFitContainer(Size containerSize, Size scrollbarsSize);

        void SetTop(int top);
    }
}
