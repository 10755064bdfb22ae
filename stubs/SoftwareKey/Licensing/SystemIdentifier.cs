// Stands in for com.softwarekey.Client.Licensing.SystemIdentifier of the SoftwareKey licence client.
using System;
using System.Security.Cryptography;
using System.Text;

namespace com.softwarekey.Client.Licensing
{
    /// <summary>
    /// One value that identifies a system (computer name, user name, ...). Licence files keep only its hash;
    /// two identifiers are equal when their type and hash are.
    /// </summary>
    public class SystemIdentifier
    {
        protected string m_name;
        protected string m_value;
        protected string m_hash;
        protected string m_type;

        public SystemIdentifier()
        {
        }

        public SystemIdentifier(string name, string value)
        {
            m_name = name;
            m_value = value;
        }

        public SystemIdentifier(string name, string value, string hash, string type)
        {
            m_name = name;
            m_value = value;
            m_hash = hash;
            m_type = type;
        }

        public string Name
        {
            get { return m_name; }
        }

        public string Value
        {
            get { return m_value; }
        }

        public string Hash
        {
            get { return m_hash ?? ComputeHash(m_value); }
        }

        public virtual string Type
        {
            get { return m_type; }
        }

        public string ToXml()
        {
            return string.Format("<SystemIdentifier name=\"{0}\" type=\"{1}\" hash=\"{2}\" />",
                System.Security.SecurityElement.Escape(Name), System.Security.SecurityElement.Escape(Type), Hash);
        }

        internal static string ComputeHash(string value)
        {
            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(value ?? string.Empty)));
            }
        }

        public static bool operator ==(SystemIdentifier left, SystemIdentifier right)
        {
            if (ReferenceEquals(left, right)) return true;
            if (ReferenceEquals(left, null) || ReferenceEquals(right, null)) return false;
            return left.Type == right.Type && left.Hash == right.Hash;
        }

        public static bool operator !=(SystemIdentifier left, SystemIdentifier right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return this == obj as SystemIdentifier;
        }

        public override int GetHashCode()
        {
            return (Type ?? string.Empty).GetHashCode() ^ Hash.GetHashCode();
        }
    }
}
