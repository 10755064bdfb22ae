/*
 * Lists the product editions. Each member has a numeric value from 0x00 to 0x16, an EditionCode
 * string and an EditionEncryptionValue number. All of the encryption values are distinct, but they
 * do not rise with the member values. KeyValidator compares a key's edition code with the code
 * GetCode returns for EstimatorFlex.
 */
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Helpers;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data
{
    public enum KeyEditionType
    {
        /// <summary>
        /// Invalid is the zero value, so an edition that was never assigned reads as Invalid, as in
        /// a PREVFORMAT product configuration.
        /// </summary>
        [EditionCode("NONE"), EditionEncryptionValue(0x0)]
        Invalid = 0x00,

        [EditionCode("DEV"), EditionEncryptionValue(0xe)]
        Development = 0x01,

        [EditionCode("CE"), EditionEncryptionValue(0x1f)]
        Contractor = 0x02,

        [EditionCode("SC"), EditionEncryptionValue(0x2c)]
        ServicesContractor = 0x03,

        [EditionCode("SB"), EditionEncryptionValue(0x3f)]
        SmallBusiness = 0x04,

        [EditionCode("SBS"), EditionEncryptionValue(0x4a)]
        ServicesSmallBusiness = 0x05,

        [EditionCode("API"), EditionEncryptionValue(0xa1)]
        API = 0x06,

        [EditionCode("GE"), EditionEncryptionValue(0xcd)]
        Government = 0x07,

        [EditionCode("GE-EDU"), EditionEncryptionValue(0xd2)]
        GovernmentEducational = 0x08,

        [EditionCode("E"), EditionEncryptionValue(0xda)]
        Estimator = 0x09,

        [EditionCode("ES"), EditionEncryptionValue(0xe6)]
        ServicesEstimator = 0x0A,

        [EditionCode("ME"), EditionEncryptionValue(0xf9)]
        MaterialEstimator = 0x0B,

        [EditionCode("MES"), EditionEncryptionValue(0xff)]
        ServicesMaterialEstimator = 0x0C,

        /// <summary>
        /// The codes from here to ExcelAddin share the APIT- prefix, so nothing can assume that the
        /// encryption values grow with the member value.
        /// </summary>
        [EditionCode("APIT-TI"), EditionEncryptionValue(0xa)]
        GSATravelImport = 0x0D,

        [EditionCode("APIT-MC"), EditionEncryptionValue(0x3b)]
        ManagementConsole = 0x0E,

        [EditionCode("APIT-CW"), EditionEncryptionValue(0x5f)]
        ConnectForWord = 0x0F,

        [EditionCode("APIT-CE"), EditionEncryptionValue(0x84)]
        ConnectForExcel = 0x10,

        [EditionCode("APIT-AS"), EditionEncryptionValue(0x91)]
        ArchiveScheduler = 0x11,

        [EditionCode("APIT-RS"), EditionEncryptionValue(0xad)]
        ReportScheduler = 0x12,

        [EditionCode("APIT-EE"), EditionEncryptionValue(0xdc)]
        ExcelExportUtility = 0x13,

        [EditionCode("APIT-WB"), EditionEncryptionValue(0xeb)]
        ConnectForWeb = 0x14,

        [EditionCode("APIT-XA"), EditionEncryptionValue(0xa9)]
        ExcelAddin = 0x15,

        /// <summary>
        /// KeyValidator rejects every key whose edition code differs from the code GetCode gives
        /// for this member, so changing this attribute changes which keys pass.
        /// </summary>
        [EditionCode("EFLEX"), EditionEncryptionValue(0xef)]
        EstimatorFlex = 0x16,
    }
}
