/*
 * Option sets for copying title tables and TMRate tables. Elements chooses whether elements are
 * copied, and ElementFilter, when set, selects which ones. Default is a shared instance with
 * elements on and no filter.
 */
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Operations
{
    public class TitleTableCopyOptions : CopyOptions
    {
        public static readonly TitleTableCopyOptions Default = new TitleTableCopyOptions();
        public System.Func<Title, bool> ElementFilter;
        public bool Elements = true;

        public TitleTableCopyOptions()
        {
        }
    }

    public class TMRateTableCopyOptions : CopyOptions
    {
        public static readonly TMRateTableCopyOptions Default = new TMRateTableCopyOptions();
        public System.Func<TMRateTableElement, bool> ElementFilter;
        public bool Elements = true;

        public TMRateTableCopyOptions()
        {
        }
    }
}
