/*
 * Holds a postal location (two address lines, city, state, zip and a country code) and serializes
 * it two ways. The DataUnitWriter and DataUnitReader pair writes and reads the six fields in one
 * order. The XML pair stores them as attributes of a child element, named Location by default,
 * with the country as a short. Equality compares all six fields, and the == and != operators route
 * through it.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.IO;
using VALNOTEC.ProPricer.General;
using System;
using System.Xml;

namespace VALNOTEC.ProPricer.Data.Core
{
  [System.Serializable,
    DataContainer]
  public struct LocationInfoData : IEquatable<LocationInfoData>
  {
    #region Fields
    [DataColumnName("Address1")]
    public string Address;
    public string Address2;
    public string City;
    public string State;
    public string Zip;
    [DataColumnName("CountryCode")]
    public CountryCode Country;
    #endregion
    #region Methods
    internal void WriteContent(DataUnitWriter writer)
    {
      writer.Write(Address);
      writer.Write(Address2);
      writer.Write(City);
      writer.Write(State);
      writer.Write(Zip);
      writer.Write(Country);
    }
    internal void ReadContent(DataUnitReader reader)
    {
      reader.Read(out Address);
      reader.Read(out Address2);
      reader.Read(out City);
      reader.Read(out State);
      reader.Read(out Zip);
      reader.Read(out Country);
    }
    #endregion
    #region XSerializable Members
    internal void SaveContent(XmlElement parent, string name = XNames.Element)
    {
      var targetLocation = parent.CreateElement(name);
      WriteContent(targetLocation);

      // The element is filled before it reaches AppendChildIfNotEmpty, so that call sees its final
      // attributes.
      parent.AppendChildIfNotEmpty(targetLocation);
    }
    internal void WriteContent(XmlElement target)
    {
      target.WriteAttribute(Address, XNames.Address);
      target.WriteAttribute(Address2, XNames.Address2);
      target.WriteAttribute(City, XNames.City);
      target.WriteAttribute(State, XNames.State);
      target.WriteAttribute(Zip, XNames.Zip);

      // Country is cast to short so the attribute holds the enum's numeric value rather than its
      // name; ReadContent(XmlElement) casts it back.
      target.WriteAttribute((short)Country, XNames.Country);
    }
    internal void LoadContent(XmlElement parent, string name = XNames.Element)
    {
      ReadContent(parent.FindElement(name));
    }
    internal void ReadContent(XmlElement source)
    {
      source.ReadAttribute(out Address, XNames.Address);
      source.ReadAttribute(out Address2, XNames.Address2);
      source.ReadAttribute(out City, XNames.City);
      source.ReadAttribute(out State, XNames.State);
      source.ReadAttribute(out Zip, XNames.Zip);
      // The default is passed in the same short form WriteContent writes, and the result is cast
      // back to CountryCode.
      Country = (CountryCode)source.ReadShortAttribute(XNames.Country, (short)Defaults.Country).Value;
    }
    #endregion
    #region IEquatable<LocationInfoData> Members
    public bool Equals(LocationInfoData other)
    {
      return
        Country == other.Country &&
        Address == other.Address &&
        Address2 == other.Address2 &&
        City == other.City &&
        State == other.State &&
        Zip == other.Zip;
    }
    #endregion
    #region Object Members
    public override bool Equals(object obj)
    {
      // obj as LocationInfoData? is null for anything but a boxed LocationInfoData, so the pattern
      // fails and false is returned without a cast exception.
      return obj as LocationInfoData? is LocationInfoData other && Equals(other);
    }
    public override int GetHashCode()
    {
      // Only Address, City and Country feed the hash, so locations equal under Equals always hash
      // alike, while ones differing only in Address2, State or Zip collide.
      return
        HashHelper.GetHashCode(Address) ^
        HashHelper.GetHashCode(City) ^
        HashHelper.GetHashCode(Country);
    }
    #endregion
    #region Operators
    public static bool operator ==(LocationInfoData x, LocationInfoData y)
    {
      return x.Equals(y);
    }
    public static bool operator !=(LocationInfoData x, LocationInfoData y)
    {
      return !x.Equals(y);
    }
    #endregion
    #region Constants
    internal static class Defaults
    {
      internal const CountryCode Country = CountryCode.Undefined;
    }
    internal static class XNames
    {
      internal const string Element = "Location";
      internal const string Address = "Address";
      internal const string Address2 = "Address2";
      internal const string City = "City";
      internal const string State = "State";
      internal const string Zip = "Zip";
      internal const string Country = "Country";
    }
    #endregion
  }
}
