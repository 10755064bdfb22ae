/*
 * Describes a plain-text address property of a component, using the Address property id unless
 * another id is passed, with a maximum length of 40.
 */
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Registration;

namespace VALNOTEC.ProPricer.Model.Core
{
    public abstract class BOAddressPropertyDescriptor<TObject> : BOPlainTextPropertyDescriptor<TObject> where TObject : IBOComponent
    {
        internal BOAddressPropertyDescriptor(BOPropertyId id = null) : base(id ?? PropertyIds.Address) { }

        protected override int CoreGetMaxLength(IComponentContext context)
        {
            return 40;
        }

    }
}
