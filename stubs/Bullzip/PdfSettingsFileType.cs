// Stand-in for the Bullzip PDF Printer's .NET interface (Bullzip.PdfWriter): PdfSettingsFileType,
// where PdfSettings.WriteSettings puts a printer's settings.
namespace Bullzip.PdfWriter
{
    /// <summary>
    /// Where a printer's settings are kept.
    /// </summary>
    public enum PdfSettingsFileType
    {
        /// <summary>
        /// The current user's settings, read by every later print on the printer. The stand-in
        /// keeps them in a file under the temp folder.
        /// </summary>
        UserRegistry,
    }
}
