/*
 * Parameterless callback; implementers receive no argument describing the settings change.
 */
namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface ISystemSettingsChangeListener
    {
        void OnSystemSettingsChanged();
    }
}
