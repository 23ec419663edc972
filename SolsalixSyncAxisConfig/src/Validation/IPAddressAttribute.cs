using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace Solsalix.SyncAxisConfig
{
    /// <summary>
    /// An IPv4 address in dotted form, e.g. "192.168.0.1". A null value is not checked.
    /// </summary>
    public class IPAddressAttribute : ValidationAttribute
    {
        public IPAddressAttribute()
            : base("The field {0} must be an IP address like 192.168.0.1.")
        {
        }

        public override bool IsValid(object value)
        {
            if (value == null)
                return true;

            string[] parts = value.ToString().Split('.');
            if (parts.Length != 4)
                return false;
            foreach (string part in parts)
            {
                byte number;
                // digits only: no sign, no blanks
                if (part.Length > 3 || !Byte.TryParse(part, NumberStyles.None, CultureInfo.InvariantCulture, out number))
                    return false;
            }
            return true;
        }
    }
}
