// Stands in for the commercial O2S.Components.PDF4NET and PDFView4NET libraries: namespaces the editor imports but
// takes nothing from; each holds one empty type so that it exists.
namespace O2S.Components.PDF4NET.DocumentParser.FontEncoding { internal static class Namespace { } }
namespace O2S.Components.PDF4NET.Graphics.Colors { internal static class Namespace { } }
namespace O2S.Components.PDF4NET.Graphics.Patterns { internal static class Namespace { } }
namespace O2S.Components.PDF4NET.Graphics.Shapes { internal static class Namespace { } }
namespace O2S.Components.PDF4NET.PDFGraphicObjects { internal static class Namespace { } }
namespace O2S.Components.PDF4NET.PDFGraphicObjects.Functions { internal static class Namespace { } }
namespace O2S.Components.PDF4NET.PDFGraphicObjects.Primitive { internal static class Namespace { } }
namespace O2S.Components.PDF4NET.PDFGraphicObjects.Primitive.DictionaryValues { internal static class Namespace { } }
namespace O2S.Components.PDFView4NET { internal static class Namespace { } }
namespace O2S.Components.PDFView4NET.Graphics { internal static class Namespace { } }
