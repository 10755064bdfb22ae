namespace VALNOTEC.ProPricer.General
{
    /// <summary>
    /// Categories and check ids of the code analysis rules the sources suppress by name.
    /// </summary>
    internal static class AppFxCop
    {
        public const string CATEGORY_DESIGN = "Microsoft.Design";
        public const string CATEGORY_MAINTAINABILITY = "Microsoft.Maintainability";
        public const string CHECK_ID_NO_USELESS_ACCESS_MODIFIERS = "AppFxCop.NoUselessAccessModifiers";
        public const string CHECK_ID_USE_SEALED_CLASSES = "AppFxCop.UseSealedClasses";
    }
}
