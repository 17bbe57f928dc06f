// Stand-in for the Bullzip PDF Printer's .NET interface (Bullzip.PdfWriter): PdfSettings, a
// printer's settings (Output, ShowSaveAs, ...). The printer driver is not here, so the settings
// are written to a file under the temp folder, where PdfUtil.PrintFile reads them back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Bullzip.PdfWriter
{
    /// <summary>
    /// The settings of one PDF printer, set by name and written for later prints.
    /// </summary>
    public class PdfSettings
    {
        private readonly Dictionary<string, string> _values =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Gets or sets the printer the settings are for, e.g. "Bullzip PDF Printer".
        /// </summary>
        public string PrinterName { get; set; }

        /// <summary>
        /// Sets a setting, e.g. ("Output", @"&lt;env:temp&gt;\report.pdf"); names ignore case.
        /// </summary>
        public void SetValue(string name, string value)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("A setting needs a name.", "name");
            }
            _values[name] = value ?? string.Empty;
        }

        /// <summary>
        /// Writes the settings set so far for <see cref="PrinterName"/>, replacing those written
        /// before.
        /// </summary>
        public void WriteSettings(PdfSettingsFileType fileType)
        {
            if (string.IsNullOrEmpty(PrinterName))
            {
                throw new InvalidOperationException("PrinterName must be set before the settings are written.");
            }
            var path = GetSettingsPath(PrinterName, fileType);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var lines = _values.Select(v => v.Key + "=" + v.Value.Replace("\r", " ").Replace("\n", " "));
            File.WriteAllLines(path, lines, Encoding.UTF8);
        }

        /// <summary>
        /// Reads the settings last written for a printer; empty when none were written.
        /// </summary>
        internal static Dictionary<string, string> ReadSettings(string printerName, PdfSettingsFileType fileType)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var path = GetSettingsPath(printerName, fileType);
            if (!File.Exists(path))
            {
                return values;
            }
            foreach (var line in File.ReadAllLines(path, Encoding.UTF8))
            {
                var split = line.IndexOf('=');
                if (split > 0)
                {
                    values[line.Substring(0, split)] = line.Substring(split + 1);
                }
            }
            return values;
        }

        /// <summary>
        /// The settings file of a printer: temp folder\Bullzip.PdfWriter\printer name\file type.ini.
        /// </summary>
        private static string GetSettingsPath(string printerName, PdfSettingsFileType fileType)
        {
            var folder = new string(printerName.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray());
            return Path.Combine(Path.GetTempPath(), "Bullzip.PdfWriter", folder, fileType + ".ini");
        }
    }
}
