/*
 * Lists the product editions a key can carry, each pairing an EditionCode string with an
 * EditionEncryptionValue number. Elsewhere, ProPricerInformation maps a code string
 * (GetEditionByCode) and an integer (GetEditionByEncryptionValue) to a member.
 */
using VALNOTEC.ProPricer.Registration;

namespace VALNOTEC.ProPricer.Registration
{
    public enum KeyEditionType
    {
        /// <summary>
        /// Invalid is the enum default, so an unset KeyEditionType, such as
        /// ProductConfiguration.Edition for PREVFORMAT data, reads as Invalid.
        /// </summary>
        [EditionCode("NONE")]
        [EditionEncryptionValue(0)]
        Invalid = 0,
        /// <summary>
        /// Encryption values are unrelated to the enum values and not in order, but each is
        /// distinct and within 0 to 255, and each code string is distinct too.
        /// </summary>
        [EditionCode("DEV")]
        [EditionEncryptionValue(14)]
        Development = 1,
        [EditionCode("CE")]
        [EditionEncryptionValue(31)]
        Contractor = 2,
        [EditionCode("SC")]
        [EditionEncryptionValue(44)]
        ServicesContractor = 3,
        [EditionCode("SB")]
        [EditionEncryptionValue(63)]
        SmallBusiness = 4,
        [EditionCode("SBS")]
        [EditionEncryptionValue(74)]
        ServicesSmallBusiness = 5,
        [EditionCode("API")]
        [EditionEncryptionValue(161)]
        API = 6,
        [EditionCode("GE")]
        [EditionEncryptionValue(205)]
        Government = 7,
        [EditionCode("GE-EDU")]
        [EditionEncryptionValue(210)]
        GovernmentEducational = 8,
        [EditionCode("E")]
        [EditionEncryptionValue(218)]
        Estimator = 9,
        [EditionCode("ES")]
        [EditionEncryptionValue(230)]
        ServicesEstimator = 10,
        [EditionCode("ME")]
        [EditionEncryptionValue(249)]
        MaterialEstimator = 11,
        [EditionCode("MES")]
        [EditionEncryptionValue(255)]
        ServicesMaterialEstimator = 12,
        /// <summary>
        /// Members 13 to 21 share the APIT- code prefix.
        /// </summary>
        [EditionCode("APIT-TI")]
        [EditionEncryptionValue(10)]
        GSATravelImport = 13,
        [EditionCode("APIT-MC")]
        [EditionEncryptionValue(59)]
        ManagementConsole = 14,
        [EditionCode("APIT-CW")]
        [EditionEncryptionValue(95)]
        ConnectForWord = 15,
        [EditionCode("APIT-CE")]
        [EditionEncryptionValue(132)]
        ConnectForExcel = 16,
        [EditionCode("APIT-AS")]
        [EditionEncryptionValue(145)]
        ArchiveScheduler = 17,
        [EditionCode("APIT-RS")]
        [EditionEncryptionValue(173)]
        ReportScheduler = 18,
        [EditionCode("APIT-EE")]
        [EditionEncryptionValue(220)]
        ExcelExportUtility = 19,
        [EditionCode("APIT-WB")]
        [EditionEncryptionValue(235)]
        ConnectForWeb = 20,
        [EditionCode("APIT-XA")]
        [EditionEncryptionValue(169)]
        ExcelAddin = 21,
        [EditionCode("EFLEX")]
        [EditionEncryptionValue(239)]
        EstimatorFlex = 22
    }
}
