/*
 * Describes a plain-text zip property of a component, using the Zip property id unless another id
 * is passed, with a maximum length of 20.
 */
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Registration;

namespace VALNOTEC.ProPricer.Model.Core
{
    public abstract class BOZipPropertyDescriptor<TObject> : BOPlainTextPropertyDescriptor<TObject> where TObject : IBOComponent
    {
        internal BOZipPropertyDescriptor(BOPropertyId id = null) : base(id ?? PropertyIds.Zip) { }

        protected override int CoreGetMaxLength(IComponentContext context)
        {
            return 20;
        }

    }
}
