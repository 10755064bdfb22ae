using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Data.Core
{
    /// <summary>
    /// Texts of the client that belong to no business object: registration and logon messages,
    /// filter words, default names and report header texts.
    /// </summary>
    internal class MiscTexts : SRTextProvider
    {
        private MiscTexts()
            : base(new System.Resources.ResourceManager("VALNOTEC.ProPricer.Client.Resources.MiscTexts", System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(MiscTexts)).Assembly))
        {
        }

        public static TextEntry GetEntry(string key)
        {
            return TextProvider<MiscTexts>.GetEntry(key);
        }

        public static TextEntry All => GetEntry(nameof(All));
        public static TextEntry Any => GetEntry(nameof(Any));
        public static TextEntry Match => GetEntry(nameof(Match));
        public static TextEntry Daily => GetEntry(nameof(Daily));
        public static TextEntry Weekly => GetEntry(nameof(Weekly));
        public static TextEntry Monthly => GetEntry(nameof(Monthly));
        public static TextEntry CreatedOn => GetEntry(nameof(CreatedOn));
        public static TextEntry NameVersionFormat => GetEntry(nameof(NameVersionFormat));
        public static TextEntry NameRevisionFormat => GetEntry(nameof(NameRevisionFormat));
        public static TextEntry MatCostSourceText_Revision => GetEntry(nameof(MatCostSourceText_Revision));
        public static TextEntry MatCostSourceText_Quantity => GetEntry(nameof(MatCostSourceText_Quantity));
        public static TextEntry DefaultAdhocLayoutName => GetEntry(nameof(DefaultAdhocLayoutName));
        public static TextEntry DefaultAdhocLayoutDescription => GetEntry(nameof(DefaultAdhocLayoutDescription));
        public static TextEntry ProductNotRegistered => GetEntry(nameof(ProductNotRegistered));
        public static TextEntry ProductNotActivated => GetEntry(nameof(ProductNotActivated));
        public static TextEntry ValidRegistrationKey => GetEntry(nameof(ValidRegistrationKey));
        public static TextEntry RegistrationKeyExpired => GetEntry(nameof(RegistrationKeyExpired));
        public static TextEntry RegistrationKeyAlreadyUsed => GetEntry(nameof(RegistrationKeyAlreadyUsed));
        public static TextEntry RegistrationFullExpired => GetEntry(nameof(RegistrationFullExpired));
        public static TextEntry RegistrationConcurrentExpired => GetEntry(nameof(RegistrationConcurrentExpired));
        public static TextEntry InvalidSystemDate => GetEntry(nameof(InvalidSystemDate));
        public static TextEntry MaxRegistrationAttempts => GetEntry(nameof(MaxRegistrationAttempts));
        public static TextEntry MaxActivationAttempts => GetEntry(nameof(MaxActivationAttempts));
        public static TextEntry MaxLoginAttempts => GetEntry(nameof(MaxLoginAttempts));
        public static TextEntry RequiredIntegratedLoginFailed => GetEntry(nameof(RequiredIntegratedLoginFailed));
        public static TextEntry ActivationNotVerified => GetEntry(nameof(ActivationNotVerified));
        public static TextEntry ActivationErrorMsg => GetEntry(nameof(ActivationErrorMsg));
    }
}
