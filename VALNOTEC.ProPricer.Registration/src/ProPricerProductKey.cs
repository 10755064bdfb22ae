/*
 * Encodes licence information into a 28-character key and decodes it back, supplying the
 * product-specific steps that ProductKeyBuilder uses. Encoding builds a base string of fixed-width
 * fields, reorders its characters through the Positions table, writes a two-digit checksum into
 * indexes 10 and 18, and splits the result into five hyphenated groups; the Revert and Remove
 * methods undo these steps. Static helpers create the internal evaluation key, recognise master
 * and evaluation keys, and compare a build-specific key's embedded version with the executing
 * assembly's.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Text;
using VALNOTEC.ProPricer.Registration.Edition;
using VALNOTEC.Registration;
using VALNOTEC.Registration.Key;

namespace VALNOTEC.ProPricer.Registration
{
    internal sealed class ProPricerProductKey : ProductKey<ProPricerInformation>
    {
        /// <summary>
        /// Output slot i of GeneratePositionDependantKey takes input character Positions[i], and
        /// its 28 entries fix the key length. Entries 10 and 18 are 20 and 21, the base-key indexes
        /// of the "##" placeholders, so those two placeholders land exactly where GenerateSignedKey
        /// writes the checksum.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int[] Positions = new int[] { 8, 4, 24, 1, 9, 0, 14, 23, 11, 16, 20, 15, 2, 18, 3, 25, 10, 19, 21, 17, 7, 5, 12, 26, 27, 13, 6, 22 };

        /// <summary>
        /// The character's index is the expiration year minus BaseYear, or minus 2108 for
        /// build-specific keys. 36 symbols allow offsets 0 to 35.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private const string YearValue = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>
        /// Letters A to L stand for months 1 to 12, so March is 'C'.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private const string MonthValue = "ABCDEFGHIJKL";

        /// <summary>
        /// Symbols for days 1 to 31: day 9 is '9' and day 10 is 'A'.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private const string DayValue = "123456789ABCDEFGHIJKLMNOPQRSTUV";

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private const string DummyPlaces = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private const int BaseYear = 2010;

        /// <summary>
        /// Added to BuildBaseYear, so build-specific dates start in 2108. Through CreateKeyVersion
        /// this means only builds 108 to 143 can be encoded.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private const int BuildBase = 108;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private const int BuildBaseYear = 2000;

        /// <summary>
        /// Index of the checksum's tens digit in the signed key; SecondChkDigit holds the units
        /// digit.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private const int FirstChkDigit = 10;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private const int SecondChkDigit = 18;

        /// <summary>
        /// Builds the 28-character base string: id (8), password (6), edition (2), licence type
        /// (1), licence count (3), two '#' placeholders, key type (1), expiration type (1), three
        /// expiry characters and one random filler. These widths must match the substring offsets
        /// in RevertBaseKeyBackToInformation.
        /// </summary>
        public override string GenerateBaseKey()
        {
            StringBuilder keyBuilder = new StringBuilder();
            keyBuilder.Append(FromDec(Information.LicenseId, 8));
            // Appended unchanged, while decoding reads back exactly 6 characters, so a password of
            // any other length shifts every later field.
            keyBuilder.Append(Information.Password);
            keyBuilder.Append(FromDec(Information.GetEditionEncryptionValue(), 2));
            keyBuilder.Append(FromDec(((int)Information.LicenseType).ToString(), 1));
            keyBuilder.Append(FromDec(Information.LicensesCount, 3));

            keyBuilder.Append("##");

            keyBuilder.Append(FromDec((int)Information.Type, 1));
            keyBuilder.Append(FromDec((int)Information.ExpirationType, 1));

            bool isBuildSpecific = Information.IsBuildSpecific();
            // Build-specific keys reuse the three date characters to carry a version, whatever
            // their expiration type.
            if ((Information.ExpirationType == KeyExpirationType.Date) || isBuildSpecific)
            {
                // A date key expiring on 2013-03-05 gives offset 3 and the characters '3', 'C',
                // '5'. Version 3.5.110, stored as 2110-03-05, gives offset 2 from 2108.
                int year = Information.ExpirationDate.Year - (isBuildSpecific ? (BuildBaseYear + BuildBase) : BaseYear);
                if ((year < 0) || (year >= YearValue.Length))
                {
                    throw new ProductKeyException(string.Format("Invalid Year: {0}", Information.ExpirationDate.Year));
                }

                keyBuilder.Append(YearValue[year].ToString(CultureInfo.InvariantCulture));
                keyBuilder.Append(MonthValue[Information.ExpirationDate.Month - 1]);
                keyBuilder.Append(DayValue[Information.ExpirationDate.Day - 1]);
            }
            else if ((Information.ExpirationType == KeyExpirationType.Count) || (Information.ExpirationType == KeyExpirationType.LicensesCountWithDayCounts))
            {
                // Count-based keys store the count in three characters, which
                // RevertBaseKeyBackToInformation reads back with FromHex.
                keyBuilder.Append(FromDec(Information.ExpirationCount, 3));
            }
            else
            {
                // With neither a date nor a count, the three expiry characters are random filler
                // and are not read back when the type is None.
                char[] places = DummyPlaces.ToCharArray();
                keyBuilder.Append(places.RandomPosition());
                keyBuilder.Append(places.RandomPosition());
                keyBuilder.Append(places.RandomPosition());
            }

            char[] digits = DummyPlaces.ToCharArray();

            // The final random character pads the base key to 28 and is never decoded.
            keyBuilder.Append(digits.RandomPosition());

            return keyBuilder.ToString();
        }

        public override string GeneratePositionDependantKey(string key)
        {
            StringBuilder keyBuilder = new StringBuilder();
            // The input must be at least 28 characters long, since Positions indexes up to 27.
            for (int i = 0; i < Positions.Length; i++)
            {
                keyBuilder.Append(key[Positions[i]].ToString(CultureInfo.InvariantCulture));
            }

            return keyBuilder.ToString();
        }

        public override string GenerateSignedKey(string key)
        {
            // The checksum must fit in two decimal digits. A checksum of 7 is written as '0' at
            // index 10 and '7' at index 18.
            int checkSum = CalculateCheckSum(key);
            if ((checkSum < 0) || (checkSum > 99))
            {
                throw new ProductKeyException("Redundancy check failed.");
            }
            string newVals = checkSum.ToString("00");
            char[] tempChars = key.ToCharArray();
            tempChars[FirstChkDigit] = newVals[0];
            tempChars[SecondChkDigit] = newVals[1];

            StringBuilder keyBuilder = new StringBuilder();
            for (int x = 0; x < tempChars.Length; x++)
            {
                keyBuilder.Append(tempChars[x].ToString(CultureInfo.InvariantCulture));
            }
            return keyBuilder.ToString();
        }

        public override string SetKeyFormat(string key)
        {
            // Splits the 28 characters into groups of 5, 6, 6, 5 and 6, producing the 32-character
            // form that ProPricerKeyFormat.IsFormatValid accepts.
            return string.Format("{0}-{1}-{2}-{3}-{4}",
                                 key.Substring(0, 5),
                                 key.Substring(5, 6),
                                 key.Substring(11, 6),
                                 key.Substring(17, 5),
                                 key.Substring(22, 6));
        }

        /// <summary>
        /// Reads the fields back at fixed offsets: 0-7 id, 8-13 password, 14-15 edition, 16 licence
        /// type, 17-19 count, 22 key type, 23 expiration type and 24-26 expiry; indexes 20, 21 and
        /// 27 are skipped. Any failure, such as a bad digit or an expiry character outside its
        /// table that yields month or day 0, is rethrown as ProductKeyException with the cause
        /// inside.
        /// </summary>
        public override void RevertBaseKeyBackToInformation(string key)
        {
            try
            {
                string idAsHex = key.Substring(0, 8);
                Information.LicenseId = FromHex(idAsHex);
                Information.Password = key.Substring(8, 6);
                Information.SetEditionByEncryptionValue(FromHex(key.Substring(14, 2)));
                Information.LicenseType = (KeyLicenseType)FromHex(key.Substring(16, 1));
                Information.LicensesCount = FromHex(key.Substring(17, 3));
                Information.Type = (KeyType)FromHex(key.Substring(22, 1));
                Information.ExpirationType = (KeyExpirationType)FromHex(key.Substring(23, 1));
                bool isBuildSpecific = Information.IsBuildSpecific();
                if ((Information.ExpirationType == KeyExpirationType.Date) || isBuildSpecific)
                {
                    int year = YearValue.IndexOf(key.Substring(24, 1)) + (isBuildSpecific ? (BuildBaseYear + BuildBase) : BaseYear);
                    int month = MonthValue.IndexOf(key.Substring(25, 1)) + 1;
                    int day = DayValue.IndexOf(key.Substring(26, 1)) + 1;
                    Information.ExpirationDate = new DateTime(year, month, day);
                }
                else if (Information.ExpirationType != KeyExpirationType.None)
                {
                    Information.ExpirationCount = FromHex(key.Substring(24, 3));
                }
            }
            catch (Exception exception)
            {
                throw new ProductKeyException("Invalid Product Key.", exception);
            }
        }

        /// <summary>
        /// Writes key[i] into slot Positions[i], undoing GeneratePositionDependantKey. The input
        /// must be exactly 28 characters; a longer one throws IndexOutOfRangeException.
        /// </summary>
        public override string RevertPositionDependantKey(string key)
        {
            StringBuilder keyBuilder = new StringBuilder();
            char[] tempChars = new char[key.Length];
            for (int i = 0; i < tempChars.Length; i++)
            {
                tempChars[Positions[i]] = key[i];
            }

            for (int i = 0; i < tempChars.Length; i++)
            {
                keyBuilder.Append(tempChars[i].ToString(CultureInfo.InvariantCulture));
            }

            return keyBuilder.ToString();
        }

        public override string RemoveKeyFormat(string key)
        {
            StringBuilder keyBuilder = new StringBuilder(key);
            keyBuilder.Replace("-", "");
            return keyBuilder.ToString();
        }

        public override int CalculateCheckSum(string key)
        {
            // Passes both checksum indexes to the shared helper alongside the key.
            return RegistrationUtils.CalculateBaseCheckSum(key, new[] { FirstChkDigit, SecondChkDigit }, true);
        }

        /// <summary>
        /// Reads the digits at indexes 10 and 18 back as one two-digit number, for comparison with
        /// CalculateCheckSum.
        /// </summary>
        public override int GetCheckSumFromKey(string key)
        {
            int returnValue = -1;
            int.TryParse(key[FirstChkDigit].ToString(CultureInfo.InvariantCulture) + key[SecondChkDigit].ToString(), out returnValue);
            return returnValue;
        }

        /// <summary>
        /// Builds the fixed internal evaluation key: a Register key of type EvaluationInternal with
        /// one licence, expiring after a count of 30. If this build's edition code is rejected, the
        /// edition falls back to Invalid instead of throwing.
        /// </summary>
        public static ProPricerProductKey CreateEvaluationKey()
        {
            var info = new ProPricerInformation();
            try
            {
                info.SetEditionByCode(EditionInformation.Code);
            }
            catch
            {
                info.Edition = KeyEditionType.Invalid;
            }
            info.Type = KeyType.Register;
            info.LicenseId = 81635820;
            info.Password = "63NM4C";
            info.LicenseType = KeyLicenseType.EvaluationInternal;
            info.LicensesCount = 1;
            info.ExpirationType = KeyExpirationType.Count;
            info.ExpirationCount = 30;
            return ProductKeyBuilder<ProPricerProductKey, ProPricerInformation>.Create(info);
        }

        /// <summary>
        /// Compares the same constants that CreateEvaluationKey sets, so changing one method
        /// without the other breaks recognition. Licence type and edition are not checked.
        /// </summary>
        public static bool IsInternalEvaluation(ProPricerInformation keyInfo)
        {
            return ((keyInfo.Type == KeyType.Register)
                    && (keyInfo.LicenseId == 81635820)
                    && (keyInfo.Password == "63NM4C")
                    && (keyInfo.ExpirationCount == 30));
        }

        /// <summary>
        /// Accepts only a Development edition key whose password equals a fixed value and whose
        /// expiration date and licence id are derived from the executing assembly's minor and build
        /// numbers, so the accepted key changes with each assembly version.
        /// </summary>
        public static bool IsMasterKey(ProPricerProductKey key)
        {

			Version assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
			if (key.IsEdition(KeyEditionType.Development)
                    && (key.Information.ExpirationDate == new DateTime(BaseYear, 9, assemblyVersion.Minor))
                    && (key.Information.LicenseId == (94070000 + (assemblyVersion.Minor * 1000) + assemblyVersion.Build))
                    && (key.Information.Password == "G3NM4C"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keys that are not build-specific suit any version; build-specific ones must match the
        /// assembly's Major.Minor.Build exactly.
        /// </summary>
        public static bool IsCorrectVersion(ProPricerProductKey key)
        {
            Version assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
            if (ProPricerProductKey.GetVersion(key) == null)
            {
                return true;
            }
            return key.GetVersion().Equals(string.Format("{0}.{1}.{2}", assemblyVersion.Major, assemblyVersion.Minor, assemblyVersion.Build));
        }

        public static string GetVersion(ProPricerProductKey key)
        {
            if (!key.IsBuildSpecific())
            {
                return null;
            }
            DateTime date = key.Information.ExpirationDate;
            // Inverse of CreateKeyVersion: 2110-03-05 reads back as "3.5.110".
            return string.Format("{0}.{1}.{2}", date.Month, date.Day, date.Year - BuildBaseYear);
        }

        /// <summary>
        /// Packs a version into a date: major becomes the month (1 to 12), minor the day of that
        /// month, and build plus 2000 the year. Any other values make new DateTime throw.
        /// </summary>
        public static DateTime CreateKeyVersion(int major, int minor, int build)
        {
            return new DateTime(build + BuildBaseYear, major, minor);
        }

        public static ProPricerProductKey GenerateFromKey(string key)
        {
            return ProductKeyBuilder<ProPricerProductKey, ProPricerInformation>.Read(key);
        }
    }
}
