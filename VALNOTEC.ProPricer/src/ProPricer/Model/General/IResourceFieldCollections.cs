namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>
    /// The resource field values of an object: one standard value per field definition.
    /// </summary>
    public interface IResourceFieldCollection : IResourceFieldValueSet<IResourceFieldStandardValue> {
    }

    public interface IResourceFieldCollection<TParent> : IResourceFieldCollection, IResourceFieldValueSet<TParent, IResourceFieldStandardValue> {
    }

    /// <summary>
    /// The resource field rules of an object: per field definition, a value or a rule that
    /// derives it.
    /// </summary>
    public interface IResourceFieldsRule : IResourceFieldValueSet<ResourceFieldValueRule> {
    }

    public interface IResourceFieldsRule<TParent> : IResourceFieldsRule, IResourceFieldValueSet<TParent, ResourceFieldValueRule> {
    }

    /// <summary>
    /// The resource field filters of an object: per field definition, the values it accepts.
    /// </summary>
    public interface IResourceFieldsFilter : IResourceFieldValueSet<ResourceFieldValueFilter> {
    }

    public interface IResourceFieldsFilter<TParent> : IResourceFieldsFilter, IResourceFieldValueSet<TParent, ResourceFieldValueFilter> {
    }
}
