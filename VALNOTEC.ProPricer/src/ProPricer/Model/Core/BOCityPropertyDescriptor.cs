/*
 * Describes a plain-text city property of a component, using the City property id unless another
 * id is passed, with a maximum length of 40.
 */
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Registration;

namespace VALNOTEC.ProPricer.Model.Core
{
    public abstract class BOCityPropertyDescriptor<TObject> : BOPlainTextPropertyDescriptor<TObject> where TObject : IBOComponent
    {
        internal BOCityPropertyDescriptor(BOPropertyId id = null) : base(id ?? PropertyIds.City) { }

        protected override int CoreGetMaxLength(IComponentContext context)
        {
            return 40;
        }

    }
}
