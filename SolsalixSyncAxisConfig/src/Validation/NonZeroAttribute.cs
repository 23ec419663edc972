using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace Solsalix.SyncAxisConfig
{
    /// <summary>
    /// A number that must not be zero. A null value is not checked.
    /// </summary>
    public class NonZeroAttribute : ValidationAttribute
    {
        public NonZeroAttribute()
            : base("The field {0} must not be zero.")
        {
        }

        public override bool IsValid(object value)
        {
            return value == null || Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0.0;
        }
    }
}
