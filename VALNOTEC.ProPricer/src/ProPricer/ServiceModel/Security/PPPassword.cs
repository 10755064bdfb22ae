using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace VALNOTEC.ProPricer.ServiceModel.Security
{
	/// <summary>
	/// Stored passwords: a random salt followed by the PBKDF2 derivation of the password, in
	/// base64, as the logon exchange expects them.
	/// </summary>
	internal static class PPPassword
	{
		public static string Encode(string plainText)
		{
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
				return PPLogon.EncodePassword(plainText, PPLogon.GetSalt(rng));
		}

		/// <summary>
		/// Whether the plain text password is the one encoded.
		/// </summary>
		public static bool Equals(string plainText, string encoded)
		{
			if (string.IsNullOrEmpty(encoded))
				return string.IsNullOrEmpty(plainText);
			return PPLogon.EncodePassword(plainText ?? string.Empty, PPLogon.ExtractSalt(encoded)) == encoded;
		}
	}

	/// <summary>
	/// The password complexity rules, in the order of the required counts.
	/// </summary>
	public enum PasswordPolicyRules
	{
		MinLength  = 0,
		MinUpper   = 1,
		MinLower   = 2,
		MinNumber  = 3,
		MinSpecial = 4,
	}

	/// <summary>
	/// A complexity rule a password breaks, with the count it requires.
	/// </summary>
	public struct PasswordPolicyRule
	{
		public PasswordPolicyRule(PasswordPolicyRules rule, int count)
		{
			Rule = rule;
			Count = count;
		}

		public PasswordPolicyRules Rule { get; private set; }

		public int Count { get; private set; }
	}

	internal static class PPPasswordPolicy
	{
		/// <summary>
		/// The rules the password breaks. requiredCounts gives the minimum length, upper case
		/// letters, lower case letters, digits and special characters, in this order; a count of 0
		/// sets no rule.
		/// </summary>
		public static IEnumerable<PasswordPolicyRule> GetBrokenRules(string password, int[] requiredCounts)
		{
			password = password ?? string.Empty;
			var actual = new int[5];
			actual[(int)PasswordPolicyRules.MinLength] = password.Length;
			foreach (char c in password)
			{
				if (char.IsUpper(c))
					actual[(int)PasswordPolicyRules.MinUpper]++;
				else if (char.IsLower(c))
					actual[(int)PasswordPolicyRules.MinLower]++;
				else if (char.IsDigit(c))
					actual[(int)PasswordPolicyRules.MinNumber]++;
				else
					actual[(int)PasswordPolicyRules.MinSpecial]++;
			}

			var result = new List<PasswordPolicyRule>();
			for (int i = 0; requiredCounts != null && i < requiredCounts.Length && i < actual.Length; i++)
			{
				if (actual[i] < requiredCounts[i])
					result.Add(new PasswordPolicyRule((PasswordPolicyRules)i, requiredCounts[i]));
			}
			return result;
		}
	}
}
