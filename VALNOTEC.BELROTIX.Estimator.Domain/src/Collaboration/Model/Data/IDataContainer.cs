/*
 * Contract for a versioned string key-value store that can add, remove, change or rename entries
 * and render itself as text.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data
{
    public interface IDataContainer
    {
        int GetVersion();

        void AddValue(string key, string value);
        void RemoveValue(string key);
        void ChangeValue(string key, string newValue);

        void ChangeKeyName(string key, string newKey);

        string ToText();
    }
}
