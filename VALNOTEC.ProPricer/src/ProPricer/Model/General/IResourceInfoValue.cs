/*
 * One resource field value, read as object, text or number, with an id and description.
 */
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    public interface IResourceInfoValue : IIdProvider, IDescriptionProvider {
        object Value { get; }
        string TextValue {
            get;
        }
        double NumericValue {
            get;
        }
        string Text { get; }
    }
}
