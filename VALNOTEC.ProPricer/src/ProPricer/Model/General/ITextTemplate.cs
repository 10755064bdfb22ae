using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Provides text-template behavior.
    /// </summary>
    public interface ITextTemplate : IBusinessObject, IStandardObject, IIdProvider
    {
        /// <summary>
        /// Gets template type.
        /// </summary>
        TaskTextCategory Type { get; }

        /// <summary>
        /// Gets the library that owns this object.
        /// </summary>
        Library Parent { get; }

        /// <summary>
        /// Gets the collection that owns this object.
        /// </summary>
        ITextTemplateCollection<ITextTemplate> ParentCollection { get; }

        /// <summary>
        /// Gets the actual text-template.
        /// </summary>
        string Text { get; set; }

        /// <summary>
        /// Gets plain-text from the actual, in a Rich-text format, text-template.
        /// </summary>
        string PlainText { get; }
    }
}
