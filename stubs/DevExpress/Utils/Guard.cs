// Stands in for DevExpress.Utils.Guard and DevExpress.Utils.OptionsLayoutBase (DevExpress.Data).
using System;

namespace DevExpress.Utils
{
    public static class Guard
    {
        public static void ArgumentNotNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }

    /// <summary>Options of a layout save or restore; the stand-in saves the whole layout.</summary>
    public class OptionsLayoutBase
    {
    }
}
