// Stands in for the commercial O2S.Components.PDF4NET library: a PDF's form fields and their widgets, read from and
// written to the field dictionaries through PDFsharp. Only the members the editor calls.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using O2S.Components.PDF4NET.Graphics.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;

namespace O2S.Components.PDF4NET.Forms
{
    /// <summary>A field's kind, from /FT and /Ff. The last five are the same kinds under other names.</summary>
    public enum PDFFieldType
    {
        Unknown,
        Text,
        CheckBox,
        RadioButtonList,
        DropDownList,
        ListBox,
        PushButton,
        Signature,
        Textbox = Text,
        ButtonField = CheckBox,
        RadioButton = RadioButtonList,
        Choice = DropDownList,
        ListField = ListBox
    }

    /// <summary>/Q; Centered is Center.</summary>
    public enum PDFFieldTextAlign
    {
        Left,
        Center,
        Right,
        Centered = Center
    }

    /// <summary>A widget's /F flags; the last two are Hidden and NoView under other names.</summary>
    public enum PDFFieldWidgetVisibilityStatus
    {
        Visible,
        Hidden,
        NoView,
        NoPrint,
        HiddenByFlag = Hidden,
        HiddenByFlagsAndViewMedia = NoView
    }

    public class PDFForm
    {
        internal PDFForm(PDFFieldCollection fields)
        {
            Fields = fields;
        }

        public PDFFieldCollection Fields { get; }
    }

    public class PDFFieldCollection : ReadOnlyCollection<PDFField>
    {
        internal PDFFieldCollection(IList<PDFField> fields) : base(fields)
        {
        }

        /// <summary>The field with this fully qualified name, or null.</summary>
        public PDFField this[string name]
        {
            get { return this.FirstOrDefault(field => field.Name == name); }
        }

        /// <summary>The page's widgets in /Annots order, grouped by their field: the widget itself when it has a /T, else its /Parent.</summary>
        internal static PDFFieldCollection OfPage(PDFPage page)
        {
            var fields = new List<PdfDictionary>();
            var widgets = new Dictionary<PdfDictionary, List<PdfDictionary>>();
            PdfArray annotations = page._page.Elements.GetArray("/Annots");
            for (int i = 0; annotations != null && i < annotations.Elements.Count; i++)
            {
                PdfDictionary widget = annotations.Elements.GetDictionary(i);
                if (widget == null || widget.Elements.GetName("/Subtype") != "/Widget")
                    continue;
                PdfDictionary field = widget.Elements.ContainsKey("/T") ? widget : widget.Elements.GetDictionary("/Parent");
                if (field == null)
                    continue;
                if (!widgets.ContainsKey(field))
                {
                    fields.Add(field);
                    widgets[field] = new List<PdfDictionary>();
                }
                widgets[field].Add(widget);
            }
            return new PDFFieldCollection(fields.Select(field => PDFField.Create(page._document, field, widgets[field], page)).ToList());
        }

        internal static PDFFieldCollection OfDocument(PDFDocument document)
        {
            var fields = new List<PDFField>();
            PdfDictionary acroForm = document.AcroForm;
            AddTerminalFields(document, acroForm == null ? null : acroForm.Elements.GetArray("/Fields"), fields);
            return new PDFFieldCollection(fields);
        }

        /// <summary>A field whose kids have no /T is terminal: its kids are its widgets.</summary>
        private static void AddTerminalFields(PDFDocument document, PdfArray array, List<PDFField> fields)
        {
            for (int i = 0; array != null && i < array.Elements.Count; i++)
            {
                PdfDictionary field = array.Elements.GetDictionary(i);
                if (field == null)
                    continue;
                List<PdfDictionary> kids = PDFField.Kids(field);
                if (kids.Any(kid => kid.Elements.ContainsKey("/T")))
                    AddTerminalFields(document, field.Elements.GetArray("/Kids"), fields);
                else
                    fields.Add(PDFField.Create(document, field, kids.Count == 0 ? new List<PdfDictionary> { field } : kids, null));
            }
        }
    }

    public class PDFFieldWidgetCollection : ReadOnlyCollection<PDFFieldWidget>
    {
        internal PDFFieldWidgetCollection(IList<PDFFieldWidget> widgets) : base(widgets)
        {
        }
    }

    /// <summary>A terminal field. Values and flags are read from the field dictionary and its parents on every access.</summary>
    public class PDFField
    {
        internal readonly PDFDocument _document;
        internal readonly PdfDictionary _dictionary;

        internal PDFField(PDFDocument document, PdfDictionary dictionary, PDFFieldType type)
        {
            _document = document;
            _dictionary = dictionary;
            Type = type;
        }

        public PDFFieldType Type { get; }

        /// <summary>The /T of the field and of its parents, joined by dots.</summary>
        public string Name
        {
            get
            {
                var names = new List<string>();
                for (PdfDictionary node = _dictionary; node != null; node = node.Elements.GetDictionary("/Parent"))
                {
                    if (node.Elements.ContainsKey("/T"))
                        names.Insert(0, node.Elements.GetString("/T"));
                }
                return string.Join(".", names);
            }
        }

        /// <summary>
        /// /V as text, never null: a text or the chosen export value ("" for none); for check boxes and radio buttons the
        /// on-state name of the checked widgets, "Off" for none. Setting a button value ("" or "Off" for none) also
        /// switches every widget's /AS.
        /// </summary>
        public string Value
        {
            get
            {
                string value = Text(Inherited(_dictionary, "/V"));
                return value == "" && IsButton ? "Off" : value;
            }
            set
            {
                if (IsButton)
                {
                    string state = value == "" ? "Off" : value;
                    _dictionary.Elements.SetName("/V", "/" + state);
                    foreach (PdfDictionary widget in Kids(_dictionary).DefaultIfEmpty(_dictionary))
                        widget.Elements.SetName("/AS", PDFCheckWidget.OnState(widget) == state ? "/" + state : "/Off");
                    return;
                }
                _dictionary.Elements.SetString("/V", value);
                // The chosen indices and the widgets' appearances would still show the old value.
                _dictionary.Elements.Remove("/I");
                foreach (PdfDictionary widget in Kids(_dictionary).DefaultIfEmpty(_dictionary))
                    widget.Elements.Remove("/AP");
                _document._appearancesChanged = true;
            }
        }

        /// <summary>/TM, "" when absent.</summary>
        public string MappingName
        {
            get { return _dictionary.Elements.GetString("/TM"); }
        }

        /// <summary>The widgets of the page the field was read from (all of them for a field of PDFDocument.Form).</summary>
        public PDFFieldWidgetCollection Widgets { get; private set; }

        private bool IsButton
        {
            get { return Type == PDFFieldType.CheckBox || Type == PDFFieldType.RadioButtonList; }
        }

        internal int Flags
        {
            get { return Integer(Inherited(_dictionary, "/Ff")); }
        }

        /// <summary>/Opt: each entry a text, or an [export value, shown text] pair.</summary>
        internal ReadOnlyCollection<PDFListItem> ReadItems()
        {
            var items = new List<PDFListItem>();
            PdfItem options = Inherited(_dictionary, "/Opt");
            PdfArray array = options as PdfArray;
            for (int i = 0; array != null && i < array.Elements.Count; i++)
            {
                PdfItem option = array.Elements[i];
                PdfReference.Dereference(ref option);
                PdfArray pair = option as PdfArray;
                if (pair != null && pair.Elements.Count >= 2)
                    items.Add(new PDFListItem(Text(pair.Elements[1]), Text(pair.Elements[0])));
                else
                    items.Add(new PDFListItem(Text(option), Text(option)));
            }
            return items.AsReadOnly();
        }

        internal static PDFField Create(PDFDocument document, PdfDictionary dictionary, List<PdfDictionary> widgets, PDFPage page)
        {
            int flags = Integer(Inherited(dictionary, "/Ff"));
            PDFField field;
            switch (Text(Inherited(dictionary, "/FT")))
            {
                case "Tx":
                    field = new PDFTextBoxField(document, dictionary);
                    break;
                case "Btn":
                    if ((flags & 65536) != 0)
                        field = new PDFField(document, dictionary, PDFFieldType.PushButton);
                    else if ((flags & 32768) != 0)
                        field = new PDFRadioButtonListField(document, dictionary);
                    else
                        field = new PDFCheckBoxField(document, dictionary);
                    break;
                case "Ch":
                    if ((flags & 131072) != 0)
                        field = new PDFDropDownListField(document, dictionary);
                    else
                        field = new PDFListBoxField(document, dictionary);
                    break;
                case "Sig":
                    field = new PDFField(document, dictionary, PDFFieldType.Signature);
                    break;
                default:
                    field = new PDFField(document, dictionary, PDFFieldType.Unknown);
                    break;
            }
            field.Widgets = new PDFFieldWidgetCollection(widgets.Select(widget => field.CreateWidget(widget, page)).ToList());
            return field;
        }

        private PDFFieldWidget CreateWidget(PdfDictionary widget, PDFPage page)
        {
            switch (Type)
            {
                case PDFFieldType.Text:
                    return new PDFTextBoxWidget(this, widget, page);
                case PDFFieldType.CheckBox:
                    return new PDFCheckWidget(this, widget, page);
                case PDFFieldType.RadioButtonList:
                    return new PDFRadioButtonItem(this, widget, page);
                case PDFFieldType.DropDownList:
                    return new PDFDropDownListWidget(this, widget, page);
                case PDFFieldType.ListBox:
                    return new PDFListBoxWidget(this, widget, page);
                default:
                    return new PDFFieldWidget(this, widget, page);
            }
        }

        /// <summary>The /Kids dictionaries, none when there are none.</summary>
        internal static List<PdfDictionary> Kids(PdfDictionary field)
        {
            PdfArray kids = field.Elements.GetArray("/Kids");
            return kids == null ? new List<PdfDictionary>()
                : Enumerable.Range(0, kids.Elements.Count).Select(i => kids.Elements.GetDictionary(i)).Where(kid => kid != null).ToList();
        }

        /// <summary>The entry of the dictionary, else of the nearest parent that has it; null when none has it.</summary>
        internal static PdfItem Inherited(PdfDictionary dictionary, string key)
        {
            while (dictionary != null && !dictionary.Elements.ContainsKey(key))
                dictionary = dictionary.Elements.GetDictionary("/Parent");
            if (dictionary == null)
                return null;
            PdfItem item = dictionary.Elements[key];
            PdfReference.Dereference(ref item);
            return item;
        }

        internal static int Integer(PdfItem item)
        {
            if (item is PdfInteger)
                return ((PdfInteger)item).Value;
            if (item is PdfLongInteger)
                return unchecked((int)((PdfLongInteger)item).Value);
            if (item is PdfReal)
                return (int)((PdfReal)item).Value;
            return 0;
        }

        /// <summary>A text string as it reads, a name without its slash, an array's first entry; "" for anything else.</summary>
        internal static string Text(PdfItem item)
        {
            PdfReference.Dereference(ref item);
            if (item is PdfString)
                return ((PdfString)item).Value;
            if (item is PdfName)
                return ((PdfName)item).Value.Substring(1);
            PdfArray array = item as PdfArray;
            if (array != null && array.Elements.Count > 0)
                return Text(array.Elements[0]);
            return "";
        }
    }

    public class PDFTextBoxField : PDFField
    {
        internal PDFTextBoxField(PDFDocument document, PdfDictionary dictionary) : base(document, dictionary, PDFFieldType.Text)
        {
        }

        public bool Password
        {
            get { return (Flags & 8192) != 0; }
        }

        public bool Multiline
        {
            get { return (Flags & 4096) != 0; }
        }

        /// <summary>/MaxLen, 0 when absent.</summary>
        public int MaxLength
        {
            get { return Integer(Inherited(_dictionary, "/MaxLen")); }
        }
    }

    public class PDFCheckBoxField : PDFField
    {
        internal PDFCheckBoxField(PDFDocument document, PdfDictionary dictionary) : base(document, dictionary, PDFFieldType.CheckBox)
        {
        }

        /// <summary>Whether the value is an on-state; checking sets the first widget's on-state.</summary>
        public bool Checked
        {
            get { return Value != "Off"; }
            set { Value = value ? ((PDFCheckWidget)Widgets[0]).ExportValue : "Off"; }
        }
    }

    public class PDFRadioButtonListField : PDFField
    {
        internal PDFRadioButtonListField(PDFDocument document, PdfDictionary dictionary) : base(document, dictionary, PDFFieldType.RadioButtonList)
        {
        }

        /// <summary>The position in Widgets of the first checked item, -1 for none; -1 clears the group.</summary>
        public int SelectedIndex
        {
            get
            {
                for (int i = 0; i < Widgets.Count; i++)
                {
                    if (((PDFCheckWidget)Widgets[i]).ExportValue == Value)
                        return i;
                }
                return -1;
            }
            set { Value = value < 0 ? "Off" : ((PDFCheckWidget)Widgets[value]).ExportValue; }
        }
    }

    public class PDFDropDownListField : PDFField
    {
        internal PDFDropDownListField(PDFDocument document, PdfDictionary dictionary) : base(document, dictionary, PDFFieldType.DropDownList)
        {
        }

        public ReadOnlyCollection<PDFListItem> Items
        {
            get { return ReadItems(); }
        }
    }

    public class PDFListBoxField : PDFField
    {
        internal PDFListBoxField(PDFDocument document, PdfDictionary dictionary) : base(document, dictionary, PDFFieldType.ListBox)
        {
        }

        public ReadOnlyCollection<PDFListItem> Items
        {
            get { return ReadItems(); }
        }

        /// <summary>The position of the first item whose export value is the value, -1 for none.</summary>
        public int SelectedIndex
        {
            get
            {
                string value = Value;
                ReadOnlyCollection<PDFListItem> items = Items;
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].Value == value)
                        return i;
                }
                return -1;
            }
        }
    }

    /// <summary>One option of a choice field.</summary>
    public class PDFListItem
    {
        internal PDFListItem(string name, string value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>The text shown.</summary>
        public string Name { get; }

        /// <summary>The export value.</summary>
        public string Value { get; }
    }

    /// <summary>One widget annotation of a field.</summary>
    public class PDFFieldWidget
    {
        internal readonly PDFField _field;
        internal readonly PdfDictionary _dictionary;
        private readonly PDFPage _page;

        internal PDFFieldWidget(PDFField field, PdfDictionary dictionary, PDFPage page)
        {
            _field = field;
            _dictionary = dictionary;
            _page = page;
        }

        /// <summary>/Rect in the page's shown space (see PDFPage): points from its top-left corner, y going down.</summary>
        public RectangleF Rectangle
        {
            get
            {
                PDFPage page = _page ?? _field._document.PageOf(_dictionary);
                return page == null ? RectangleF.Empty : page.ToDisplay(_dictionary.Elements.GetRectangle("/Rect"));
            }
        }

        /// <summary>From /F: Hidden, else NoView, else NoPrint when the Print flag is clear, else Visible.</summary>
        public PDFFieldWidgetVisibilityStatus VisibilityStatus
        {
            get
            {
                int flags = _dictionary.Elements.GetInteger("/F");
                if ((flags & 2) != 0)
                    return PDFFieldWidgetVisibilityStatus.Hidden;
                if ((flags & 32) != 0)
                    return PDFFieldWidgetVisibilityStatus.NoView;
                if ((flags & 4) == 0)
                    return PDFFieldWidgetVisibilityStatus.NoPrint;
                return PDFFieldWidgetVisibilityStatus.Visible;
            }
        }

        /// <summary>The font of /DA (the widget's, its field's, or the form's), null when there is none; Size 0 means auto.</summary>
        public PDFFontBase Font
        {
            get
            {
                PdfDictionary acroForm = _field._document.AcroForm;
                string appearance = PDFField.Text(PDFField.Inherited(_dictionary, "/DA") ?? (acroForm == null ? null : PDFField.Inherited(acroForm, "/DA")));
                PdfDictionary resources = acroForm == null ? null : acroForm.Elements.GetDictionary("/DR");
                return PDFFontBase.FromDefaultAppearance(appearance, resources == null ? null : resources.Elements.GetDictionary("/Font"));
            }
        }
    }

    public class PDFTextBoxWidget : PDFFieldWidget
    {
        internal PDFTextBoxWidget(PDFField field, PdfDictionary dictionary, PDFPage page) : base(field, dictionary, page)
        {
        }

        /// <summary>/Q of the widget, its field or the form; Left when absent.</summary>
        public PDFFieldTextAlign Align
        {
            get
            {
                PdfDictionary acroForm = _field._document.AcroForm;
                return (PDFFieldTextAlign)PDFField.Integer(PDFField.Inherited(_dictionary, "/Q") ?? (acroForm == null ? null : PDFField.Inherited(acroForm, "/Q")));
            }
        }
    }

    /// <summary>A check box or radio button widget.</summary>
    public class PDFCheckWidget : PDFFieldWidget
    {
        internal PDFCheckWidget(PDFField field, PdfDictionary dictionary, PDFPage page) : base(field, dictionary, page)
        {
        }

        /// <summary>The widget's on-state name, as the field's Value spells it.</summary>
        public string ExportValue
        {
            get { return OnState(_dictionary); }
        }

        /// <summary>Whether /AS is the on-state; setting switches /AS only.</summary>
        public bool Checked
        {
            get
            {
                string state = _dictionary.Elements.GetName("/AS");
                return state != "" && state != "/Off";
            }
            set { _dictionary.Elements.SetName("/AS", value ? "/" + ExportValue : "/Off"); }
        }

        /// <summary>The name in /AP /N (or /D) other than Off; "Yes" when there is none.</summary>
        internal static string OnState(PdfDictionary widget)
        {
            PdfDictionary appearances = widget.Elements.GetDictionary("/AP");
            foreach (string kind in new[] { "/N", "/D" })
            {
                PdfDictionary states = appearances == null ? null : appearances.Elements.GetDictionary(kind);
                string on = states == null ? null : states.Elements.Keys.FirstOrDefault(key => key != "/Off");
                if (on != null)
                    return on.Substring(1);
            }
            return "Yes";
        }
    }

    public class PDFRadioButtonItem : PDFCheckWidget
    {
        internal PDFRadioButtonItem(PDFField field, PdfDictionary dictionary, PDFPage page) : base(field, dictionary, page)
        {
        }
    }

    public class PDFDropDownListWidget : PDFFieldWidget
    {
        internal PDFDropDownListWidget(PDFField field, PdfDictionary dictionary, PDFPage page) : base(field, dictionary, page)
        {
        }
    }

    public class PDFListBoxWidget : PDFFieldWidget
    {
        internal PDFListBoxWidget(PDFField field, PdfDictionary dictionary, PDFPage page) : base(field, dictionary, page)
        {
        }
    }
}
