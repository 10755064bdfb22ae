/*
 * Checks whether a string looks like an email address. The domain is first converted to its ASCII
 * form, and then the whole string is matched against a pattern. Any failure, including a regex
 * timeout, gives false.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications
{
    using System;
    using System.Text.RegularExpressions;

    public sealed class ValidEmailFormat : CompositePropertySpecification<string>
    {
        public override bool IsSatisfiedBy(string value)
        {
            if (String.IsNullOrEmpty(value))
                return false;
            try
            {
                // Everything after the first '@' goes to DomainMapper, so internationalised
                // domains are turned into ASCII before matching.
                value = Regex.Replace(value, @"(@)(.+)$", this.DomainMapper, RegexOptions.None, TimeSpan.FromMilliseconds(200));

                // The local part may be quoted or unquoted; the domain may be a bracketed
                // dotted-number address or dot-separated labels. Matching ignores case.
                return Regex.IsMatch(value,
                    @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                    @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$",
                    RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            }
            catch (Exception) { return false; }
        }

        private string DomainMapper(Match match)
        {
            var idn = new System.Globalization.IdnMapping();
            // Group 1 is the '@' and group 2 is the domain that follows it.
            string domainName = match.Groups[2].Value;
            domainName = idn.GetAscii(domainName);
            return match.Groups[1].Value + domainName;
        }
    }
}
