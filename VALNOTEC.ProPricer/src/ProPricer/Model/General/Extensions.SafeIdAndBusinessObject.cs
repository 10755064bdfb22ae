using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General
{
    public static partial class Extensions
    {
        /// <summary>
        /// The id of the component, or null for none (or a component without an id).
        /// </summary>
        internal static EntityId? SafeGetId(this ICoreComponent component)
        {
            return CoreComponent.SafeGetId(component);
        }

        /// <summary>
        /// The material as the business object it is.
        /// </summary>
        internal static IBusinessObject AsBusinessObject(this IMaterial material)
        {
            return material;
        }
    }
}
