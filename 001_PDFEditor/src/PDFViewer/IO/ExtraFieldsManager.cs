/*
 * Keeps the in-memory set of overlays added to a document: signature images and text overlays for
 * each page, keyed by page number, plus one list of watermark images that apply to every page.
 * Each Add method puts the item in its list and then calls ShiftZIndexes. That gives the new item
 * ZIndex 0 and pushes every other item on that page, and every watermark, one step back, so a
 * lower ZIndex means a more recent addition. Signatures and watermarks are first scaled by
 * StrinkToFitInPage, which lays the image out through ImageOverlayPiecesAndValueUpdater. Delete
 * and Update find items by Id, the getters and counts read the same collections, and Reset
 * discards all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PDFEditor.PDFViewer.ImageOverlay;
using PDFEditor.PDFViewer.TextOverlay;
using System.Drawing;
using PDFEditor.PDFViewer.FormFieldExtra;

namespace PDFEditor.PDFViewer.IO
{
    public class ExtraFieldsManager
    {
        /// <summary>
        /// Signature images by page number. A page's list is created with its first signature and
        /// its key stays after its last one is deleted, so GetSignaturePages can return pages whose
        /// count is 0.
        /// </summary>
        private Dictionary<int, List<ImageOverlayValue>> _signatures = new Dictionary<int, List<ImageOverlayValue>>();        
        private List<ImageOverlayValue> _watermarks = new List<ImageOverlayValue>();        
        /// <summary>
        /// Text overlays by page number, with the same create-on-first-add and keep-when-empty
        /// behaviour as the signatures.
        /// </summary>
        private Dictionary<int, List<TextOverlayValue>> _textOverlays = new Dictionary<int, List<TextOverlayValue>>();

        public void AddSignature(int pageNumber, ImageOverlayValue signature, Size pageSize)
        {
            if (!_signatures.ContainsKey(pageNumber))
            {
                _signatures.Add(pageNumber, new List<ImageOverlayValue>());
            }
            List<ImageOverlayValue> pageSignatures = _signatures[pageNumber];

            StrinkToFitInPage(signature, pageSize);
            pageSignatures.Add(signature);
            // The shift must follow the add: ShiftZIndexes sets ZIndex 0 only on an item it finds
            // in the list, so shifting first would increment the other items but leave the new
            // signature's ZIndex unset.
            ShiftZIndexes(pageNumber, signature);
        }
        /// <summary>
        /// Removes the first signature on the page whose Id matches, which need not be the same
        /// object. A missing page or Id does nothing, and the z indexes of the remaining items are
        /// not renumbered.
        /// </summary>
        public void DeleteSignature(int pageNumber, ImageOverlayValue signature)
        {
            if (!_signatures.ContainsKey(pageNumber))
            {
                return;
            }
            List<ImageOverlayValue> pageSignatures = _signatures[pageNumber];

            for( int i = 0; i < pageSignatures.Count;i++)
            {
                if (pageSignatures[i].Id == signature.Id )
                {
                    pageSignatures.Remove(pageSignatures[i]);
                    return;
                }
            }
        }
        /// <summary>
        /// Puts the passed object in the matched item's list slot, so its own ZIndex, location and
        /// stretch factors replace the stored ones. An unknown page or Id is ignored.
        /// </summary>
        public void UpdateSignature(int pageNumber, ImageOverlayValue signature)
        {
            if (!_signatures.ContainsKey(pageNumber))
            {
                return;
            }
            List<ImageOverlayValue> pageSignatures = _signatures[pageNumber];

            for (int i = 0; i < pageSignatures.Count; i++)
            {
                if (pageSignatures[i].Id == signature.Id)
                {
                    pageSignatures[i] = signature;
                    return;
                }
            }
            
        }

        /// <summary>
        /// Watermarks are fitted like signatures, against the single page size passed in, but are
        /// stored without a page number.
        /// </summary>
        public void AddWatermark(ImageOverlayValue watermark, Size pageSize)
        {
            StrinkToFitInPage(watermark, pageSize);
            _watermarks.Add(watermark);
            // A watermark is on every page, so no page is passed and only the watermarks are
            // shifted.
            ShiftZIndexes(-1, watermark);
        }

        /// <summary>
        /// Matches by Id and removes only the first hit; the other watermarks keep their z indexes.
        /// </summary>
        public void DeleteWatermark(ImageOverlayValue watermark)
        {
            for (int i = 0; i < _watermarks.Count; i++)
            {
                if (_watermarks[i].Id == watermark.Id)
                {
                    _watermarks.Remove(_watermarks[i]);
                    return;
                }
            }
        }
        public void UpdateWatermark(ImageOverlayValue watermark)
        {
            for (int i = 0; i < _watermarks.Count; i++)
            {
                if (_watermarks[i].Id == watermark.Id)
                {
                    _watermarks[i] = watermark;
                    return;
                }
            }
        }

        /// <summary>
        /// Text overlays are not scaled to the page; only signatures and watermarks go through
        /// StrinkToFitInPage.
        /// </summary>
        public void AddTextOverlay(int pageNumber, TextOverlayValue textOverlay)
        {
            if (!_textOverlays.ContainsKey(pageNumber))
            {
                _textOverlays.Add(pageNumber, new List<TextOverlayValue>());
            }
            List<TextOverlayValue> pageTextOverlays = _textOverlays[pageNumber];

            pageTextOverlays.Add(textOverlay);
            ShiftZIndexes(pageNumber, textOverlay);
        }

        /// <summary>
        /// The entry that is newField itself (tested with ==, not by Id) gets 0 and every other
        /// visited item gets +1. Example: page 2 holds text A (ZIndex 0), signature B (1) and there
        /// is watermark W (2); adding signature C to page 2 gives C 0, A 1, B 2, W 3. Items on
        /// other pages are left as they were, and a negative page number skips the page lists
        /// entirely.
        /// </summary>
        public void ShiftZIndexes(int pageNumber, FormFieldExtraValue newField)
        {
            if (pageNumber >= 0)
            {
                if (_textOverlays.ContainsKey(pageNumber))
                {
                    List<TextOverlayValue> pageTextOverlays = _textOverlays[pageNumber];
                    for (int i = 0; i < pageTextOverlays.Count; i++)
                    {
                        if (pageTextOverlays[i] == newField)
                        {
                            pageTextOverlays[i].ZIndex = 0;
                        }
                        else
                        {
                            pageTextOverlays[i].ZIndex= pageTextOverlays[i].ZIndex + 1;
                        }
                    }
                }
                if (_signatures.ContainsKey(pageNumber))
                {
                    List<ImageOverlayValue> pageSignatures = _signatures[pageNumber];
                    for (int i = 0; i < pageSignatures.Count; i++)
                    {
                        if (pageSignatures[i] == newField)
                        {
                            pageSignatures[i].ZIndex = 0;
                        }
                        else
                        {
                            pageSignatures[i].ZIndex = pageSignatures[i].ZIndex + 1;
                        }
                    }
                }
            }
            // Watermarks shift on every call, whatever the page, because they lie on all pages and
            // share one ZIndex scale with each page's items.
            for (int i = 0; i < _watermarks.Count; i++)
            {
                if( _watermarks[i] == newField)
                {
                    _watermarks[i].ZIndex = 0;
                }
                else
                {
                    _watermarks[i].ZIndex = _watermarks[i].ZIndex + 1;
                }
            }
        }


        public void DeleteTextOverlay(int pageNumber, TextOverlayValue textOverlay)
        {
            if (!_textOverlays.ContainsKey(pageNumber))
            {
                return;
            }
            List<TextOverlayValue> pageTextOverlays = _textOverlays[pageNumber];

            for (int i = 0; i < pageTextOverlays.Count; i++)
            {
                if (pageTextOverlays[i].Id == textOverlay.Id)
                {
                    pageTextOverlays.Remove(pageTextOverlays[i]);
                    return;
                }
            }
        }
        public void UpdateTextOverlay(int pageNumber, TextOverlayValue textOverlay)
        {
            if (!_textOverlays.ContainsKey(pageNumber))
            {
                return;
            }
            List<TextOverlayValue> pageTextOverlays = _textOverlays[pageNumber];

            for (int i = 0; i < pageTextOverlays.Count; i++)
            {
                if (pageTextOverlays[i].Id == textOverlay.Id)
                {
                    pageTextOverlays[i] =  textOverlay;
                    return;
                }
            }

        }        
                   
        /// <summary>
        /// The getters index directly: a page with no list throws KeyNotFoundException and a bad
        /// index throws ArgumentOutOfRangeException, so check the Count methods first.
        /// </summary>
        public ImageOverlayValue GetWatermark(int index)
        {
            return _watermarks[index];

        }
                
        public ImageOverlayValue GetSignature(int pageNumber, int index)
        {
            return _signatures[pageNumber][index];
        }
        public TextOverlayValue GetTextOverlay(int pageNumber, int index)
        {
            return _textOverlays[pageNumber][index];
        }

        public int CountWatermarks()
        {
            if (_watermarks == null)
            {
                return 0;
            }
            return _watermarks.Count();
        }

        public int CountPageSignatures(int pageNumber)
        {
            if (_signatures == null)
            {
                return 0;
            }
            if (!_signatures.ContainsKey(pageNumber))
            {
                return 0;
            }
            return _signatures[pageNumber].Count();
        }

        public int CountPageTextOverlays(int pageNumber)
        {
            if (_textOverlays == null)
            {
                return 0;
            }
            if (!_textOverlays.ContainsKey(pageNumber))
            {
                return 0;
            }
            return _textOverlays[pageNumber].Count();
        }

        /// <summary>
        /// Returns every key, including pages whose lists were emptied by deletes.
        /// </summary>
        public int[] GetSignaturePages()
        {
            return _signatures.Keys.ToArray<int>();
        }

        public int[] GetTextOverlayPages()
        {
            return _textOverlays.Keys.ToArray<int>();
        }

        /// <summary>
        /// These properties hand out the live collections, so changes made by callers act on this
        /// manager directly.
        /// </summary>
        public Dictionary<int, List<TextOverlayValue>> TextOverlays
        {
            get { return _textOverlays; }
        }

        public List<ImageOverlayValue> Watermarks
        {
            get { return _watermarks; }
        }

        public Dictionary<int, List<ImageOverlayValue>> Signatures
        {
            get { return _signatures; }
        }


        /// <summary>
        /// Assigns new empty collections instead of clearing the old ones, so references taken
        /// earlier from the properties keep their old contents and are no longer connected to this
        /// manager.
        /// </summary>
        public void Reset()
        {
            _signatures = new Dictionary<int, List<ImageOverlayValue>>();
            _watermarks = new List<ImageOverlayValue>();
            _textOverlays = new Dictionary<int, List<TextOverlayValue>>();
        }

        /// <summary>
        /// Scales the overlay uniformly so that neither side exceeds the page's shorter side,
        /// without ever enlarging it, then moves it to the page edge on the side that set the
        /// limit. Example: page 600x800 and image 1200x300 give smallest 600, factorWidth 0.5 and
        /// factorHeight 2, so the factor is 0.5; it equals factorWidth, so X becomes
        /// -DottedBorder.Left and Y is kept. A 200x100 image gives factors 3 and 6, clamped to 1;
        /// that equals neither, so the location is unchanged.
        /// </summary>
        private void StrinkToFitInPage(ImageOverlayValue signature, Size pageSize)
        {
            int smallestSize = Math.Min(pageSize.Width, pageSize.Height);
            float factorWidth = (1.0f * smallestSize) / signature.Image.Width;
            float factorHeight = (1.0f * smallestSize) / signature.Image.Height;

            float factor = Math.Min(factorWidth, factorHeight);
            if (factor > 1)
            {
                factor = 1;
            }

            signature.ImageHeightStretchFactor = factor;
            signature.ImageWidthStretchFactor = factor;

            // The pieces are built from the new stretch factors, so the dotted border offset
            // matches the scaled control. Negating its Left or Top places the image border, rather
            // than the control's outer edge with its handle margin, at 0.
            ImageOverlayPiecesAndValueUpdater piecesValueUdater = new ImageOverlayPiecesAndValueUpdater();
            ImageOverlayPieces pieces = (ImageOverlayPieces)piecesValueUdater.ForControlInitialization(signature);
            Point location;
            if (factor == factorWidth && factor == factorHeight)
            {
                location = new Point(-pieces.DottedBorder.Left, -pieces.DottedBorder.Top);
            }
            else if (factor == factorWidth)
            {
                location = new Point(-pieces.DottedBorder.Left, signature.Location.Y);
            }
            else if (factor == factorHeight)
            {
                location = new Point(signature.Location.X, -pieces.DottedBorder.Top);
            }
            else
            {
                location = new Point(signature.Location.X, signature.Location.Y);
            }
            
            signature.Location = location;

            signature.RememberThisLocation(location);
        }
    }
}
