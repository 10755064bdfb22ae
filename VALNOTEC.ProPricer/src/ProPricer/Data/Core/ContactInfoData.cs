/*
 * Holds a contact's name, title, phone and email as four strings and converts them to and from two
 * forms: a sequential DataUnitWriter/DataUnitReader stream and attributes on an XML element.
 * Equality compares all four fields, while the hash uses Name alone, which still gives equal
 * values equal hashes.
 */
using System;
using System.Xml;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Data.Core
{
	[Serializable]
	public struct ContactInfoData : IEquatable<ContactInfoData>
	{
		public string Name;
		public string Title;
		public string Phone;
		public string Email;

		/// <summary>
		/// Fields are written in a fixed sequence with no names attached, so ReadContent must read
		/// them back in exactly this order; reordering either side swaps values between fields.
		/// </summary>
		internal void WriteContent( DataUnitWriter writer )
		{
			writer.Write( Name );
			writer.Write( Title );
			writer.Write( Phone );
			writer.Write( Email );
		}

		internal void ReadContent( DataUnitReader reader )
		{
			reader.Read( out Name );
			reader.Read( out Title );
			reader.Read( out Phone );
			reader.Read( out Email );
		}

		/// <summary>
		/// Element and attribute names for the XML form; CoreCoverSheetInfoData also uses Phone as
		/// the attribute name for its office phone.
		/// </summary>
		internal static class XNames
		{
			internal const string Element = "ContactInfo";
			internal const string Name = "Name";
			internal const string Title = "Title";
			internal const string Phone = "Phone";
			internal const string Email = "Email";
		}

		/// <summary>
		/// Builds a child of parent named by name, so one parent can hold several contacts under
		/// distinct tags, fills its attributes, then hands it to XMLUtils.AppendChildIfNotEmpty.
		/// </summary>
		internal void SaveContent( XmlElement parent, string name = XNames.Element )
		{
			var locationElement = XMLUtils.CreateElement(parent, name);
			WriteContent(locationElement);
			XMLUtils.AppendChildIfNotEmpty(parent, locationElement);
		}

		internal void WriteContent( XmlElement target )
		{
			XMLUtils.WriteAttribute(target, Name, XNames.Name);
			XMLUtils.WriteAttribute(target, Title, XNames.Title);
			XMLUtils.WriteAttribute(target, Phone, XNames.Phone);
			XMLUtils.WriteAttribute(target, Email, XNames.Email);
		}

		internal void LoadContent( XmlElement parent, string name = XNames.Element )
		{
			var locationElement = XMLUtils.FindElement(parent, name);
			ReadContent(locationElement);
		}

		internal void ReadContent( XmlElement source )
		{
			XMLUtils.ReadAttribute(source, out Name, XNames.Name);
			XMLUtils.ReadAttribute(source, out Title, XNames.Title);
			XMLUtils.ReadAttribute(source, out Phone, XNames.Phone);
			XMLUtils.ReadAttribute(source, out Email, XNames.Email);
		}

		public bool Equals( ContactInfoData other )
		{
			return
				this.Name == other.Name &&
				this.Title == other.Title &&
				this.Phone == other.Phone &&
				this.Email == other.Email;
		}

		public override bool Equals( object obj )
		{
			return obj is ContactInfoData && Equals((ContactInfoData)obj);
		}

		public override int GetHashCode()
		{
			return HashHelper.GetHashCode(Name);
		}

		public static bool operator ==( ContactInfoData x, ContactInfoData y )
		{
			return x.Equals(y);
		}

		public static bool operator !=( ContactInfoData x, ContactInfoData y )
		{
			return !x.Equals(y);
		}
	}
}
