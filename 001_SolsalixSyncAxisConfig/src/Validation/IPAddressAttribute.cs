using System;
using System.ComponentModel.DataAnnotations;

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
                if (part.Length == 0 || part.Length > 3 || !Char.IsDigit(part[0]) || !Byte.TryParse(part, out number))
                    return false;
            }
            return true;
        }
    }
}
