/*
 * Outcome of a parameter transfer: transferred, unauthorized user, or other error.
 */
using System.Security;

namespace PDFEditor.Startup
{
    public enum EParametersTransferStatus
    {
        Transferred, UnauthorizedUser, OtherError
    }
}
