using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Solsalix.SyncAxisConfig.Views
{
    /// <summary>
    /// Helpers shared by the data pair editors (EditVelocityFactorsControl, EditRadioFactorsControl,
    /// EditDataPointLengthVelsControl).
    /// </summary>
    public static class EditDataPairDialogUtilites
    {
        /// <summary>
        /// Brings pasted text into the form the editors parse: one "a&lt;TAB&gt;b" line per pair,
        /// lines joined by '\n'. Pairs may be given as "a,b;a,b", as Copy writes them, or as
        /// spreadsheet rows (CRLF, trailing tabs); blank lines are dropped.
        /// </summary>
        public static void Sanitize(ref string text)
        {
            var lines = (text ?? "")
                .Replace("\r\n", "\n").Replace('\r', '\n').Replace(';', '\n')
                .Split('\n')
                .Select(x => Regex.Replace(x.Trim(), @"[\s,]+", "\t"))
                .Where(x => x.Length > 0);
            text = String.Join("\n", lines);
        }
    }
}
