/*
 * Describes a country property whose value is a CountryCode enumeration member, using the Country
 * property id unless the caller supplies another id.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Registration;

namespace VALNOTEC.ProPricer.Model.Core
{
    public abstract class BOCountryPropertyDescriptor<TObject> : BOEnumPropertyDescriptor<TObject, CountryCode> where TObject : IBOComponent
    {
        internal BOCountryPropertyDescriptor(BOPropertyId id = null) : base(id ?? PropertyIds.Country) { }

    }
}
