namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data
{
    // Determines the licensing process to use
    public enum CodeProcessType
    {
        // Determines the license process for activation
        Activation = 0,     // numerically 0

        // Determines the license process for validations
        Validation = 15,    // numerically 15

        // Determines the license process for deactivation
        Deactivation = 45,   // numerically 45
    }
}
