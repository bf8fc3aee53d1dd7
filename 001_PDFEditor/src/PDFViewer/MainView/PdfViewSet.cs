/*
 * Shows PDF pages in a grid whose layout is chosen by the display mode. SetLayout maps each mode
 * to an NSetLayout, and the template's DisplayCells decides how many consecutive pages fill it.
 * ReadLayoutData gets page images from the reader and hands them to the template.
 * ReadLayoutDataFields does the same for form fields.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using PDFEditor.PDFViewer;
using PDFEditor.PDFViewer.FormFields;
using System;

namespace PDFEditor.PDFViewer.MainView
{
    public class PdfViewSet : PdfViewBase
    {
        #region Generated region

        private IContainer components;

        #endregion Generated region

        #region Properties

        protected override ILayoutTemplate GetNewDefaultLayout()
        {
            return new NSetLayout(1, 1, 15);
        }

        protected override void SetLayout()
        {
            // No default branch, so a mode not listed here keeps whatever _layoutTemplate was
            // already set.
            switch (_displayMode)
            {
                case EDisplayMode.SingleSet:
                    _layoutTemplate = new NSetLayout(1, 1, 15);
                    break;
                case EDisplayMode.TwinSet:
                    _layoutTemplate = new NSetLayout(2, 2, 15);
                    break;
                case EDisplayMode.NSet:
                    _layoutTemplate = new NSetLayout(1, 2, 15);
                    break;
            }
        }

        #endregion Properties

        #region Functions

        protected override void ReadLayoutData(int pageNumber)
        {
            int displayCells = _layoutTemplate.DisplayCells;
            List<int> pageNumbers = new List<int>();
            List<GraphicItem> pages = new List<GraphicItem>();
            // Each cell takes the next page from pageNumber onward. With pageNumber 5 and three
            // cells, it reads pages 5, 6 and 7 in that order.
            for (int i = 0; i < displayCells; i++)
            {
                GraphicItem page = _imageReader.GetPage(pageNumber + i, !FillMode);
                pageNumbers.Add(pageNumber + i);
                pages.Add(page);
            }
            // The template gets the images from GetPage first. GetBetterPageImage is called for
            // each page only after that.
            _layoutTemplate.SetData(pages.ToArray(), this);
            // pageNumbers follows cell order, so better images are requested in the same page
            // order the cells were filled.
            for (int j = 0; j < pageNumbers.Count; j++)
            {
                _imageReader.GetBetterPageImage(pageNumbers[j], !FillMode);
            }
        }

        protected override void ReadLayoutDataFields(int pageNumber)
        {
            int displayCells = _layoutTemplate.DisplayCells;
            List<GraphicItem> list = new List<GraphicItem>();
            for (int i = 0; i < displayCells; i++)
            {
                GraphicItem pageFields = _imageReader.GetPageFields(pageNumber + i);
                // Each page's fields get their z-index order set before the template receives
                // them.
                ZIndexSorter.UpdateZIndex(pageFields.Fields, null, null);
                list.Add(pageFields);
            }
            _layoutTemplate.SetDataFields(list.ToArray(), this);
        }

        #endregion Functions

        #region Init
        
        public PdfViewSet()
        {
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // Hands focus back to the parent after a click on the view, unless the click opened an
            // editor: Windows raises no Click then, the button being released over the editor, Mono
            // does.
            if (_fieldControl == null)
                this.Parent.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            // The designer components are released only on an explicit dispose, not when called
            // from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PDFView_MouseDown);
            this.ResumeLayout(false);
        }

        #endregion Init
    }
}
