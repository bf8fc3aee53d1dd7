/*
 * Holds one rendered page: its image, full size, index, form fields and the IsHd and FillForm
 * flags. Clone gives the copy its own image, but both items share the same Fields list. Dispose
 * frees only the image.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PDFEditor.PDFViewer.FormFields;

namespace PDFEditor.PDFViewer
{
    public class GraphicItem:ICloneable, IDisposable
    {
        private Size _fullSize;
        private int _itemIndex;
        private List<IField> _fields;
        private bool _isHd;
        private Image _image;
        private bool _fillForm;

        public GraphicItem(){
            
        }

        public Size FullSize
        {
            get { return _fullSize; }
            set { _fullSize = value; }
        }

        public int ItemIndex
        {
            get { return _itemIndex; }
            set { _itemIndex = value; }
        }

        public List<IField> Fields
        {
            get { return _fields; }
            set { _fields = value; }
        }

        public bool IsHd
        {
            get { return _isHd; }
            set { _isHd = value; }
        }

        public Image Image
        {
            get { return _image; }
            set { _image = value; }
        }

        public bool FillForm
        {
            get { return _fillForm; }
            set { _fillForm = value; }
        }

        public object Clone(){
            GraphicItem item = new GraphicItem();
            item.FullSize = this.FullSize;
            item.ItemIndex = this.ItemIndex;
            // Only the list reference is copied, so the clone and the source hold the same list
            // and the same field objects.
            item.Fields = this.Fields;
            item.IsHd = this.IsHd;
            item.FillForm = this.FillForm;
            // A null image stays null on the clone. Otherwise Image.Clone makes a separate image,
            // so disposing the source, as the readers' using blocks do, leaves the clone's image
            // usable.
            if (this.Image != null)
            {
                item.Image = (Image)this.Image.Clone();
            }
            return item;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this); 
        }
        ~GraphicItem()
        {
            Dispose(false);
        }

        /// <summary>
        /// Only the explicit Dispose path frees the image; the finalizer passes false and releases
        /// nothing. Image is set to null so a second Dispose call skips it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            { // we're being called from Dispose
                if (this.Image != null)
                {
                    this.Image.Dispose();
                    this.Image = null;
                }
            }
 
        }



    }
}
