/*
 * Applies recorded undo and redo entries to the open PDF view, and records new ones. The Notify
 * methods build StateInformation entries and push them onto pdfView.StateManager, while the Undo,
 * Redo and update methods take an entry and replay it on the view's file reader. Form fields
 * (text, combo, list, check and radio) are addressed by page, field name and widget index.
 * Watermarks, signatures and text overlays are found on their page by ID and are rebuilt from
 * their stored creation parameters. After changing the reader, the replay methods have the view
 * re-read its fields so the display follows.
 */
using PDFEditor.PDFViewer.FormFieldExtra;
using PDFEditor.PDFViewer.FormFields;
using PDFEditor.PDFViewer.ImageOverlay;
using PDFEditor.PDFViewer.IO;
using PDFEditor.PDFViewer.UndoRedo;
using System.Drawing;
using System;

namespace PDFEditor.PDFViewer.MainView
{
    /// <summary>
    /// Holds no state; every member is static and acts on the view passed in.
    /// </summary>
    public class HelperUndoRedoDocument
    {
        /// <summary>
        /// Writes the given state into the field the entry names, then scrolls the view to that
        /// field's page and redraws. A null entry leaves the view untouched.
        /// </summary>
        public static void UpdateFieldWithStsate(IPdfView pdfView, StateInformation stateInfo, object state)
        {
            if (stateInfo == null)
                return;

            switch (stateInfo.FieldType)
            {
                // Form fields are addressed by page, field name and widget index, so the reader
                // updates the value in place without scanning the page.
                case EFieldType.Textbox:
                    pdfView.GetImageReader().UpdateFieldValue(stateInfo.PageNumber, stateInfo.Name, stateInfo.WidgetIndex, state);
                    break;

                case EFieldType.Combobox:
                    pdfView.GetImageReader().UpdateFieldValue(stateInfo.PageNumber, stateInfo.Name, stateInfo.WidgetIndex, state);
                    break;

                case EFieldType.Listbox:
                    pdfView.GetImageReader().UpdateFieldValue(stateInfo.PageNumber, stateInfo.Name, stateInfo.WidgetIndex, state);
                    break;

                case EFieldType.Checkbox:                    
                    pdfView.GetImageReader().UpdateFieldValue(stateInfo.PageNumber, stateInfo.Name, stateInfo.WidgetIndex, state);
                    break;

                case EFieldType.Watermark:
                    // Watermarks have no name, so the page's fields are scanned and only the one
                    // whose overlay ID equals the entry's ID takes the state. The reader's
                    // watermark update takes the value alone, with no page number.
                    GraphicItem g = pdfView.GetImageReader().GetPageFields(stateInfo.PageNumber);
                    foreach (IField f in g.Fields)
                    {
                        if (f.FieldType == EFieldType.Watermark)
                        {
                            if (((ImageOverlayValue)f.Value).Id != stateInfo.ID)
                                continue;

                            f.SetCurrentState(state);
                            ImageOverlayValue value = (ImageOverlayValue)f.Value;
                            pdfView.GetImageReader().UpdateWatermark(value);                            
                        }
                    }
                    break;

                case EFieldType.Signature:
                    // Signatures are matched the same way by ID, but the reader updates them per
                    // page.
                    GraphicItem g2 = pdfView.GetImageReader().GetPageFields(stateInfo.PageNumber);
                    foreach (IField f in g2.Fields)
                    {
                        if (f.FieldType == EFieldType.Signature)
                        {
                            if (((ImageOverlayValue)f.Value).Id != stateInfo.ID)
                                continue;

                            f.SetCurrentState(state);
                            ImageOverlayValue value = (ImageOverlayValue)f.Value;
                            pdfView.GetImageReader().UpdateSignature(stateInfo.PageNumber, value);
                        }
                    }
                    break;

                case EFieldType.Radiobox:
                    pdfView.GetImageReader().UpdateFieldValue(stateInfo.PageNumber, stateInfo.Name, stateInfo.WidgetIndex, state);
                    break;
                case EFieldType.TextOverlay:
                    // Text overlays are matched by ID like watermarks and are updated per page.
                    GraphicItem gt = pdfView.GetImageReader().GetPageFields(stateInfo.PageNumber);
                    foreach (IField f in gt.Fields)
                    {
                        if (f.FieldType == EFieldType.TextOverlay)
                        {
                            if (((TextOverlay.TextOverlayValue)f.Value).Id != stateInfo.ID)
                                continue;

                            f.SetCurrentState(state);
                            TextOverlay.TextOverlayValue value = (TextOverlay.TextOverlayValue)f.Value;
                            pdfView.GetImageReader().UpdateTextOverlay(stateInfo.PageNumber, value);
                        }
                    }
                    break;
                case EFieldType.RadioCheckbox:
                    pdfView.GetImageReader().UpdateFieldValue(stateInfo.PageNumber, stateInfo.Name, stateInfo.WidgetIndex, state);
                    break;
                                  
            }

            // The view shows pages in sets of VisiblePageSlots, so the set start is the page
            // rounded down to a multiple of it: page 7 with 3 slots gives 7 - 1 = 6.
            // VisiblePageSlots must not be zero.
            int origPage = stateInfo.PageNumber - (stateInfo.PageNumber % pdfView.VisiblePageSlots);       
            pdfView.CurrentPage = origPage; 
            // CurrentPage is read back after it is set, so the highlight offset comes from the
            // page the view actually kept; in the example above it is 7 - 6 = 1.
            pdfView.HighlightedPageInSet = stateInfo.PageNumber - pdfView.CurrentPage;
            // Fields are re-read after the page change so that the redraw shows the updated value.
            pdfView.ForceReReadFields(skipRedraw: false);
            pdfView.AsControl.Invalidate();
            

        }

        /// <summary>
        /// Rebuilds a watermark, signature or text overlay from its stored creation parameters.
        /// Other field types do nothing.
        /// </summary>
        public static void RedoControlCreated(IPdfView pdfView, StateInformation stateInfo)
        {
            // The active widget is closed and the fields re-read only when a control was rebuilt;
            // other field types leave the view as it is.
            if (AddExtraControl(pdfView.GetImageReader(), stateInfo))
            {
                pdfView.CloseWidget();
                pdfView.ForceReReadFields(skipRedraw: false);
            }
        }

        /// <summary>
        /// Rebuilds a watermark, signature or text overlay from its stored creation parameters and
        /// adds it to the reader, reusing the original ID so that later records still match it.
        /// Other field types are not rebuilt and give false.
        /// </summary>
        private static bool AddExtraControl(IFileReader reader, StateInformation stateInfo)
        {
                    // Every branch reads its geometry from these parameters, which the Notify
                    // methods copy from the control when the entry is recorded.
                    ExtraFieldCreationParameters p = stateInfo.CreationParameters;


                    switch (stateInfo.FieldType)
                    {
                        case EFieldType.Watermark:
                            // The image is loaded again from the file named in the parameters, so
                            // that file must still exist when the entry is replayed;
                            // Image.FromFile throws otherwise.
                            Image image = Image.FromFile(p.FileName);

                            ImageOverlayValue watermark = ImageOverlayValue.CreateDefaultFormFieldExtraValue(image);
                            watermark.Id = stateInfo.ID;
                            watermark.CreationParameters = p;
                            watermark.Image = image;
                            watermark.Angle = p.Angle;
                            watermark.ZoomLevel = p.ZoomLevel;
                            watermark.Location = p.Location;
                            watermark.ImageHeightStretchFactor = p.ImageHeightStretchFactor;
                            watermark.ImageWidthStretchFactor = p.ImageWidthStretchFactor;

                            // Location is remembered only after it has been set from the
                            // parameters, so the remembered point is the stored one and not the
                            // default.
                            watermark.RememberThisLocation(watermark.Location);

                            reader.AddWatermark(watermark);                            
                            
                            return true;
                        case EFieldType.Signature:

                            Image image2 = Image.FromFile(p.FileName);

                            ImageOverlayValue signature = ImageOverlayValue.CreateDefaultFormFieldExtraValue(image2);
                            signature.Id = stateInfo.ID;
                            signature.CreationParameters = p;
                            signature.Image = image2;
                            signature.Angle = p.Angle;
                            signature.ZoomLevel = p.ZoomLevel;
                            signature.Location = p.Location;
                            signature.ImageHeightStretchFactor = p.ImageHeightStretchFactor;
                            signature.ImageWidthStretchFactor = p.ImageWidthStretchFactor;

                            signature.RememberThisLocation(signature.Location);
                            reader.AddSignature(stateInfo.PageNumber, signature);                            
                            
                            return true;
                        case EFieldType.TextOverlay:
                            // Text overlays have no source file; they start from a blank 150 by 50
                            // bitmap, and their text and style come from the parameters below.
                            Image image3 = new Bitmap(150, 50);

                            TextOverlay.TextOverlayValue textOverlay = TextOverlay.TextOverlayValue.CreateDefaultFormFieldExtraValue(image3);
                            textOverlay.Id = stateInfo.ID;
                            textOverlay.CreationParameters = p;
                            textOverlay.Image = image3;
                            textOverlay.Angle = p.Angle;
                            textOverlay.ZoomLevel = p.ZoomLevel;
                            textOverlay.Location = p.Location;
                            textOverlay.ImageHeightStretchFactor = p.ImageHeightStretchFactor;
                            textOverlay.ImageWidthStretchFactor = p.ImageWidthStretchFactor;

                            textOverlay.RememberThisLocation(textOverlay.Location);
                            textOverlay.Textbehind = p.Textbehind;
                            textOverlay.StyleSettings = p.StyleSettings;
                            reader.AddTextOverlay(stateInfo.PageNumber, textOverlay);                            
                            
                            return true;
                    }
                    return false;
        }

        /// <summary>
        /// Redoes a deletion by removing the control with the entry's ID from its page again. It
        /// scans every field on the page, skips values that are not extra-field values, and deletes
        /// the match through the reader call for its type.
        /// </summary>
        public static void RedoControlDeleted(IPdfView pdfView, StateInformation stateInfo)
        {
            

                
                    IFileReader reader = pdfView.GetImageReader();
                    GraphicItem g = reader.GetPageFields(stateInfo.PageNumber);

                    for (int i = 0; i < g.Fields.Count; i++)
                    {
                        if (!(g.Fields[i].Value is FormFieldExtraValue))
                            continue;

                        if (((FormFieldExtraValue)g.Fields[i].Value).Id != stateInfo.ID)
                            continue;

                        //Now lets delete this control

                        switch (g.Fields[i].FieldType)
                        {
                            case EFieldType.Watermark:
                                reader.DeleteWatermark((ImageOverlayValue)g.Fields[i].Value);
                                break;

                            case EFieldType.Signature:
                                reader.DeleteSignature(stateInfo.PageNumber, (ImageOverlayValue)g.Fields[i].Value);
                                break;

                            case EFieldType.TextOverlay:
                                reader.DeleteTextOverlay(stateInfo.PageNumber, (TextOverlay.TextOverlayValue)g.Fields[i].Value);
                                break;
                        }
                        
                        // The re-read and UI refresh run once for each matching field, inside the
                        // loop; if no field on the page has the ID, nothing is deleted and the
                        // view is not refreshed.
                        pdfView.ForceReReadFields(skipRedraw: false);
                        pdfView.ForceUpdateUI();
                    }

                
        }

        /// <summary>
        /// Undoes a creation by removing the control with the entry's ID, using the same page scan
        /// and per-type delete as RedoControlDeleted.
        /// </summary>
        public static void UndoControlCreated(IPdfView pdfView, StateInformation stateInfo)
        {
            
                
                    IFileReader reader = pdfView.GetImageReader();
                    GraphicItem g = reader.GetPageFields(stateInfo.PageNumber);

                    for (int i = 0; i < g.Fields.Count; i++)
                    {
                        if (!(g.Fields[i].Value is FormFieldExtraValue))
                            continue;

                        if (((FormFieldExtraValue)g.Fields[i].Value).Id != stateInfo.ID)
                            continue;

                        //Now lets delete this control

                        switch (g.Fields[i].FieldType)
                        {
                            case EFieldType.Watermark:
                                reader.DeleteWatermark((ImageOverlayValue)g.Fields[i].Value);
                                break;

                            case EFieldType.Signature:
                                reader.DeleteSignature(stateInfo.PageNumber, (ImageOverlayValue)g.Fields[i].Value);
                                break;

                            case EFieldType.TextOverlay:
                                reader.DeleteTextOverlay(stateInfo.PageNumber, (TextOverlay.TextOverlayValue)g.Fields[i].Value);
                                break;
                        }
                        
                        // As in RedoControlDeleted, the view refreshes only when a match is found.
                        pdfView.ForceReReadFields(skipRedraw: false);
                        pdfView.ForceUpdateUI();
                    }

                
        }

        /// <summary>
        /// Undoes a deletion in two steps. First the control is rebuilt from its creation
        /// parameters, then the rebuilt field is found on the page by ID and given the entry's old
        /// state, which is the state recorded with the deletion.
        /// </summary>
        public static void UndoControlDeleted(IPdfView pdfView, StateInformation stateInfo)
        {
            
                
                    IFileReader reader = pdfView.GetImageReader();
                    if (AddExtraControl(reader, stateInfo))
                        pdfView.CloseWidget();

                    // The page is read after AddExtraControl so that the scan sees the rebuilt
                    // control.
                    GraphicItem g = reader.GetPageFields(stateInfo.PageNumber);

                    foreach (IField f in g.Fields)
                    {
                        if (!(f.Value is FormFieldExtraValue))
                            continue;

                        if (((FormFieldExtraValue)f.Value).Id != stateInfo.ID)
                            continue;

                        //Now lets add the created field

                        f.SetCurrentState(stateInfo.OldState);
                        // The restored state is pushed to the reader by type, with the same update
                        // calls that UpdateFieldWithStsate uses.
                        switch (f.FieldType)
                        {
                            case EFieldType.Watermark:
                                reader.UpdateWatermark((ImageOverlayValue)f.Value);
                            break;

                            case EFieldType.Signature:
                            reader.UpdateSignature(stateInfo.PageNumber, (ImageOverlayValue)f.Value);
                            break;

                            case EFieldType.TextOverlay:
                                reader.UpdateTextOverlay(stateInfo.PageNumber, (TextOverlay.TextOverlayValue)f.Value);
                            break;
                        }
                        
                    }

                    // Fields are re-read even when nothing matched, for example when the entry is
                    // for a type that AddExtraControl does not rebuild.
                    pdfView.ForceReReadFields(skipRedraw: false);
                
        }

        /// <summary>
        /// Records an undo entry only if the widget's root field differs from the given earlier
        /// state. Form fields are keyed by name, while extra fields are keyed by ID and creation
        /// parameters. The caller's state becomes the recorded new state.
        /// </summary>
        public static void NotifyControlChanged(IPdfView pdfView, Widget w, ref object stateOfCurrentlyActiveObject, EUserOperationType userOperationType)
        {
            // IsChanged compares the root field with the caller's earlier state; if they match,
            // nothing is recorded and the ref argument is left as it is.
            if (!w.RootField.IsChanged(stateOfCurrentlyActiveObject))
                return;

            object newstate = w.RootField.GetCurrentState();
            
            StateInformation stateInfo = new StateInformation();
            stateInfo.UserOperationType = userOperationType;
            stateInfo.FieldType = w.RootField.FieldType;
            stateInfo.OldState = stateOfCurrentlyActiveObject;
            stateInfo.NewState = newstate;
            stateInfo.WidgetIndex = w.Index;
            // The absolute page is the set start plus the highlighted offset, the inverse of the
            // split in UpdateFieldWithStsate: CurrentPage 6 and offset 1 give page 7.
            stateInfo.PageNumber = pdfView.HighlightedPageInSet + pdfView.CurrentPage;

            // A field type not listed here gets neither a Name nor an ID.
            switch (stateInfo.FieldType)
            {
                case EFieldType.Textbox:
                    stateInfo.Name = w.RootField.Name;
                    break;
                case EFieldType.Combobox:
                    stateInfo.Name = w.RootField.Name;
                    break;
                case EFieldType.Listbox:
                    stateInfo.Name = w.RootField.Name;
                    break;
                case EFieldType.Checkbox:
                    stateInfo.Name = w.RootField.Name;
                    break;
                case EFieldType.Watermark:
                    stateInfo.ID = ((ImageOverlayValue)w.RootField.Value).Id;
                    stateInfo.CreationParameters = ((ImageOverlayValue)w.RootField.Value).CreationParameters;
                    break;
                case EFieldType.Signature:
                    stateInfo.ID = ((ImageOverlayValue)w.RootField.Value).Id;
                    stateInfo.CreationParameters = ((ImageOverlayValue)w.RootField.Value).CreationParameters;
                    break;
                case EFieldType.Radiobox:
                    stateInfo.Name = w.RootField.Name;
                    break;
                case EFieldType.TextOverlay:
                    stateInfo.ID = ((TextOverlay.TextOverlayValue)w.RootField.Value).Id;
                    stateInfo.CreationParameters = ((TextOverlay.TextOverlayValue)w.RootField.Value).CreationParameters;
                    break;
                case EFieldType.RadioCheckbox:
                    stateInfo.Name = w.RootField.Name;
                    break;
            }

            // AddState also clears the redo stack, so recording a change drops any undone entries.
            pdfView.StateManager.AddState(stateInfo);           
            // Updating the caller's state makes the new state the baseline, so the next call
            // records only changes made after this one.
            stateOfCurrentlyActiveObject = newstate;


        }

        /// <summary>
        /// Records the deletion of an extra control. It must run while the control is still on the
        /// page, because the type and creation parameters are read from the field found by ID; if
        /// none matches, no entry is added.
        /// </summary>
        public static void NotifyExtraControlDeleted(IPdfView pdfView, object stateOfCurrentlyActiveObject, string ID, int pageNumber)
        {
            
                
                    IFileReader reader = pdfView.GetImageReader();
                    GraphicItem items = reader.GetPageFields(pageNumber);

                    foreach (IField field in items.Fields)
                    {
                        
                        FormFieldExtraValue v = field.Value as FormFieldExtraValue;

                        if (v == null)
                            continue;

                        if (v.Id != ID)
                            continue;

                        StateInformation stateInfo = new StateInformation();
                        stateInfo.UserOperationType = EUserOperationType.ControlDeleted;
                        stateInfo.FieldType = field.FieldType;
                        stateInfo.OldState = stateOfCurrentlyActiveObject;
                        // A deletion has no new state, and WidgetIndex is fixed at 0 because extra
                        // controls are found by ID, not by widget.
                        stateInfo.NewState = null;
                        stateInfo.WidgetIndex = 0;
                        stateInfo.CreationParameters = v.CreationParameters;
                        stateInfo.ID = ID;
                        stateInfo.PageNumber = pageNumber;

                        // One entry is added for each field with this ID, and each one clears the
                        // redo stack.
                        pdfView.StateManager.AddState(stateInfo);
                    }

                
        }        
        
        /// <summary>
        /// Records the creation of an extra control. It must run after the control has been added
        /// to the reader, since the new state is taken from the field found on the page by ID; if
        /// none is found, nothing is recorded.
        /// </summary>
        public static void NotifyExtraControlCreated(IPdfView pdfView, string ID, int pageNumber)
        {
            
                
                    IFileReader reader = pdfView.GetImageReader();
                    GraphicItem items = reader.GetPageFields(pageNumber);

                    foreach (IField field in items.Fields)
                    {
                        FormFieldExtraValue v = field.Value as FormFieldExtraValue;

                        if (v == null)
                            continue;

                        if (v.Id != ID)
                            continue;

                        StateInformation stateInfo = new StateInformation();
                        stateInfo.UserOperationType = EUserOperationType.ControlCreated;
                        stateInfo.FieldType = field.FieldType;
                        // A creation has no old state; undoing it deletes the control instead of
                        // restoring a state.
                        stateInfo.OldState = null;
                        stateInfo.NewState = field.GetCurrentState();
                        stateInfo.WidgetIndex = 0;
                        stateInfo.CreationParameters = v.CreationParameters;
                        stateInfo.ID = ID;
                        stateInfo.PageNumber = pageNumber;

                        pdfView.StateManager.AddState(stateInfo);
                    }

                
        }

        
    }
}
