using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    ///     Provides text-templates bahavior.
    /// </summary>
    public interface ITextTemplateCollection<out TObject> : IBusinessObjectCollection<TObject> where TObject : class, ITextTemplate
    {
        /// <summary>
        /// Gets the type of templates that are contained by this collection.
        /// </summary>
        TaskTextCategory Type { get; }

        /// <summary>
        /// Gets the library that contains this collection.
        /// </summary>
        Library Parent { get; }

        /// <summary>
        /// Finds an item corresponding to the given unique name.
        /// </summary>
        /// <param name="name">The item name.</param>
        TObject Find(string name);
    }
}
