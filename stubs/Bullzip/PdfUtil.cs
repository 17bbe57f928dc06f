// Stand-in for the Bullzip PDF Printer's .NET interface (Bullzip.PdfWriter): PdfUtil.PrintFile,
// which prints a file on the PDF printer. The printer is a device that is not here: the print
// writes, to the Output the printer's settings name, a one-page PDF that names the source file;
// the file's content is not rendered.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Bullzip.PdfWriter
{
    /// <summary>
    /// Prints files on a PDF printer.
    /// </summary>
    public static class PdfUtil
    {
        /// <summary>
        /// Prints <paramref name="fileName"/> on <paramref name="printerName"/> to the PDF named
        /// by the printer's "Output" setting (see <see cref="PdfSettings.WriteSettings"/>), with
        /// &lt;env:NAME&gt; replaced by that environment variable (temp: the temp folder). The
        /// PDF is there when this returns; one already there is replaced.
        /// </summary>
        public static void PrintFile(string fileName, string printerName)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException("The file to print does not exist.", fileName);
            }
            string output;
            var settings = PdfSettings.ReadSettings(printerName ?? string.Empty, PdfSettingsFileType.UserRegistry);
            if (!settings.TryGetValue("Output", out output) || output.Length == 0)
            {
                throw new InvalidOperationException("No Output is set for the printer '" + printerName + "'.");
            }
            var path = ExpandOutput(output);
            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllBytes(path, CreatePdf("Printed from " + Path.GetFileName(fileName)));
        }

        private static string ExpandOutput(string output)
        {
            var expanded = Regex.Replace(output, "<env:([^>]+)>", m =>
                string.Equals(m.Groups[1].Value, "temp", StringComparison.OrdinalIgnoreCase)
                    ? Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                    : Environment.GetEnvironmentVariable(m.Groups[1].Value) ?? string.Empty);
            return expanded.Replace('\\', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Builds a PDF of one A4 page showing one line of text (ASCII; other characters show as
        /// '?').
        /// </summary>
        private static byte[] CreatePdf(string text)
        {
            var escaped = new StringBuilder();
            foreach (var c in text)
            {
                if (c == '\\' || c == '(' || c == ')')
                {
                    escaped.Append('\\');
                }
                escaped.Append(c >= ' ' && c <= '~' ? c : '?');
            }
            var content = "BT /F1 12 Tf 72 770 Td (" + escaped + ") Tj ET";
            var objects = new[]
                {
                    "<< /Type /Catalog /Pages 2 0 R >>",
                    "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                    "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                    "<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream",
                    "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new int[objects.Length];
            for (var i = 0; i < objects.Length; i++)
            {
                offsets[i] = pdf.Length;
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (var offset in offsets)
            {
                pdf.Append(offset.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
            }
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\n");
            pdf.Append("startxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}
