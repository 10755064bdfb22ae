/*
 * Describes a plain-text state property of a component, using the State property id unless another
 * id is passed, with a maximum length of 40.
 */
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Registration;

namespace VALNOTEC.ProPricer.Model.Core
{
    public abstract class BOStatePropertyDescriptor<TObject> : BOPlainTextPropertyDescriptor<TObject> where TObject : IBOComponent
    {
        internal BOStatePropertyDescriptor(BOPropertyId id = null) : base(id ?? PropertyIds.State) { }
		
        protected override int CoreGetMaxLength(IComponentContext context)
        {
            return 40;
        }

    }
}
