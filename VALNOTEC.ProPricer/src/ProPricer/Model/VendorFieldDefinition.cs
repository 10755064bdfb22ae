/*
 * Declares the vendor custom field definition, its standard value list and its value type by
 * closing the generic custom field base classes over these vendor types. Every constructor is
 * private, so instances come only from the base machinery. ValueList asks the definition's
 * manager, reached through its parent collection, to resolve the value list for this definition,
 * and GetValueList returns that result through the core custom field interface.
 */
using System.Diagnostics;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    public sealed class VendorFieldDefinition : CustomFieldDefinition<VendorFieldDefinitionCollection, VendorFieldDefinition>.BMObject
    {
        internal VendorFieldStandardValueList valueList;

        private VendorFieldDefinition()
        {
        }
        #region BusinessObject Overrides

        internal VendorFieldDefinitionManager SubEntityManager
        {
            get { return parentCollection.Manager; }
        }

        /// <summary>
        /// Hidden from debugger displays, since evaluating it calls into the manager to resolve the
        /// list.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public VendorFieldStandardValueList ValueList
        {
            get { return SubEntityManager.StandardValue.ResolveCollection(this); }
        }
        #endregion
        #region ICustomFieldDefinition Implementation

        internal override ICoreCustomFieldStandardValueList<ICoreCustomFieldStandardValue> GetValueList()
        {
            return ValueList;
        }
        #endregion
    }

    public sealed class VendorFieldStandardValueList : CustomFieldStandardValue<VendorFieldDefinition, VendorFieldStandardValueList, VendorFieldStandardValue>.BMCollection
    {
        private VendorFieldStandardValueList()
        {
        }
    }

    public sealed class VendorFieldStandardValue : CustomFieldStandardValue<VendorFieldDefinition, VendorFieldStandardValueList, VendorFieldStandardValue>.BMObject
    {
        private VendorFieldStandardValue()
        {
        }
    }
}
