// Stand-in for the Aspose.Pdf.Generator namespace, which the editor imports but whose types it never uses.
namespace Aspose.Pdf.Generator
{
    internal static class NamespaceAnchor
    {
    }
}
