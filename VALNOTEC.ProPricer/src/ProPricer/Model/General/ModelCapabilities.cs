using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// A business object that belongs to the standard (library or system) data of the product.
    /// </summary>
    public interface IStandardObject
    {
    }

    /// <summary>
    /// An entity that is content of its parent: its data carries no parent id of its own.
    /// </summary>
    public interface IParentContent
    {
    }

    /// <summary>
    /// A node of the access tag tree; its access is decided by the tags of the nodes above it.
    /// </summary>
    public interface IAccessTagNode
    {
    }

    public interface ITable : IBusinessObject
    {
    }

    public interface IRateInfoProvider : IRateTypeProvider, IRateCurrencyProvider
    {
    }

    public interface IRateContainer
    {
    }

    public interface IStandardRateContainer : IStandardRateProvider, IRateProvider
    {
    }

    public interface IStandardRateOverrideContainer : IStandardRateOverrideProvider, IRateProvider
    {
    }

    public interface IDerivedResourceRateTableElement : IResourceRateTableElement
    {
    }

    /// <summary>
    /// Services put on the edit client to lift the property or workflow security checks.
    /// </summary>
    public interface ISuppressPropertySecurity
    {
    }

    public interface ISuppressWorkflowSecurity
    {
    }
}
