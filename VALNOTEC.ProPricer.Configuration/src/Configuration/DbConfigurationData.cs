/*
 * Holds one database connection entry and builds its connection string, either from explicit
 * values or from a list of XML property elements. The string is a list of "Name = Value" entries
 * joined by "; ". A base part shared by both database types comes first, followed by an Oracle or
 * MS SQL suffix. Missing credentials or a missing data source set HasErrors instead of throwing.
 * CopyTo makes a fresh instance through the string-typed constructor, and the explicit interface
 * exposes the name as the id.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;

namespace VALNOTEC.ProPricer.Configuration
{
  /// <summary>
  /// Data class to contain database configuration data
  /// </summary>
  internal sealed class DbConfigurationData
    : VALNOTEC.Core.IIdProvider<string>
  {
    private DBType type;
    private string connection = "";
    private string name = "";
    private string description = "";
    private string userId = "";
    private string password = "";
    private string dataSource = "";
    private string initialCatalog = "";
    private string dataTablespace = "";
    private string indexTablespace = "";
    private bool integratedSecurity;
    /// <summary>
    /// Set when the data source or credentials are insufficient; callers read it through HasErrors.
    /// </summary>
    private bool errors;
    /// <summary>
    /// Adds the SYSDBA privilege to Oracle connection strings. Only the nine-argument constructor
    /// sets it at construction; the Oracle branch of CopyTo uses that constructor.
    /// </summary>
    private bool isDba;

    #region Constructor
    /// <summary>
    /// Same as the next constructor with pIsDba false.
    /// </summary>
    public DbConfigurationData(string name, string description, string pType, string pUserId, string pPassword,
      string pDataSource, string pInitialCatalog, bool pIntegratedSecurity)
      : this(name, description, pType, pUserId, pPassword, pDataSource, pInitialCatalog, pIntegratedSecurity, false)
    {
    }

    public DbConfigurationData(string name, string description, string pType, string pUserId, string pPassword,
      string pDataSource, string pInitialCatalog, bool pIntegratedSecurity, bool pIsDba)
    {
      Initializer(name, description, pType, pUserId, pPassword, pDataSource, pInitialCatalog, pIntegratedSecurity, pIsDba);
    }

    /// <summary>
    /// Each element's Name and Value go into the connection string as they stand, apart from the
    /// two tablespace entries. The typed fields are filled separately by a case-insensitive name
    /// match.
    /// </summary>
    public DbConfigurationData(string pName, string pDescription, DBType pType, XmlNodeList connectionProperties)
    {
      name = pName;
      description = pDescription;
      type = pType;

      // isDba is still false here, so an Oracle string built from XML never gets the DBA Privilege
      // entry.
      connection = (type == DBType.Oracle) ? BuildOracleConnectionString(connectionProperties) : BuildMSSQLConnectionString(connectionProperties);

      // Names are matched case-insensitively here, while BuildBaseConnectionString(XmlNodeList)
      // drops tablespaces with a case-sensitive match. A lower-case "data tablespace" therefore
      // lands both in the field and in the connection string.
      foreach (XmlElement element in connectionProperties)
      {
        string attributeName = element.GetAttribute("Name");
        string attributeValue = element.GetAttribute("Value");

        if (attributeName.Equals("data source", StringComparison.OrdinalIgnoreCase))
        {
          dataSource = attributeValue;
        }
        else if (attributeName.Equals("user id", StringComparison.OrdinalIgnoreCase))
        {
          userId = attributeValue;
        }
        else if (attributeName.Equals("password", StringComparison.OrdinalIgnoreCase))
        {
          password = attributeValue;
        }
        else if (attributeName.Equals("initial catalog", StringComparison.OrdinalIgnoreCase))
        {
          initialCatalog = attributeValue;
        }
        else if (attributeName.Equals("integrated security", StringComparison.OrdinalIgnoreCase))
        {
          // Only the text "true", in any letter case, turns integrated security on; "1" or "yes"
          // leave it off.
          integratedSecurity = attributeValue.Equals("true", StringComparison.OrdinalIgnoreCase);
        }
        else if (attributeName.Equals("data tablespace", StringComparison.OrdinalIgnoreCase))
        {
          dataTablespace = attributeValue;
        }
        else if (attributeName.Equals("index tablespace", StringComparison.OrdinalIgnoreCase))
        {
          indexTablespace = attributeValue;
        }
      }

      // Example: an empty user id and empty password with integrated security off gives an error,
      // and so does an empty data source whatever the credentials.
      errors = (string.IsNullOrEmpty(userId) && string.IsNullOrEmpty(password) && !integratedSecurity) ||
      string.IsNullOrEmpty(dataSource);
    }
    #endregion

    /// <summary>
    /// Updates the initial catalog and rebuilds the connection string.
    /// </summary>
    /// <param name="pInitialCatalog">The new initial catalog.</param>
    public void ChangeInitialCatalog(string pInitialCatalog)
    {
      // Set the initial catalog
      initialCatalog = pInitialCatalog;

      // Change the connection string
      connection = (type == DBType.Oracle) ? BuildOracleConnectionString() : BuildMSSQLConnectionString();
    }

    /// <summary>
    /// Keeps this entry's password for the copy.
    /// </summary>
    public void CopyTo(ref DbConfigurationData data, string newName, string newDataSource)
    {
      CopyTo(ref data, newName, newDataSource, password);
    }

    /// <summary>
    /// The result is a new object assigned to the caller's variable, and this instance is left
    /// unchanged. Tablespaces are not carried over. The copy goes through Initializer, so an empty
    /// newPassword without integrated security yields a copy with HasErrors set.
    /// </summary>
    public void CopyTo(ref DbConfigurationData data, string newName, string newDataSource, string newPassword)
    {
      if (this.type == DBType.Oracle)
      {
        // For Oracle, newDataSource is passed as the user id, the existing data source is kept,
        // and isDba is carried over.
        data = new DbConfigurationData(newName, description, type.ToString(), newDataSource,
          newPassword, this.dataSource, initialCatalog, integratedSecurity, isDba);
      }
      else
      {
				// For MS SQL, newDataSource becomes the initial catalog and the user id and data
				// source are kept. isDba resets to false through the eight-argument constructor.
				data = new DbConfigurationData(newName, description, type.ToString(), userId,
				newPassword, this.dataSource, newDataSource, integratedSecurity);
      }
    }

		string VALNOTEC.Core.IIdProvider<string>.Id
		{
			get { return this.name; }
		}

    /// <summary>
    /// Overrride ToString
    /// </summary>
    /// <returns>return Name </returns>
    public override String ToString()
    {
      // Example: name "Main" with type Oracle gives "Main (Oracle)".
      return (String.Format("{0} ({1})", this.name, Enum.GetName(typeof(DBType), this.type)));
    }

    private void Initializer(string pName, string pDescription, string pType, string pUserId, string pPassword,
      string pDataSource, string pInitialCatalog, bool pIntegratedSecurity, bool pIsDba)
    {
      isDba = pIsDba;
      name = pName;
      description = pDescription;
      // The type arrives as text and is converted to a DBType here, before the branches below test
      // it.
      type = VALNOTEC.Core.EnumDescriptor.ToEnum<DBType>(pType, true);

      // Integrated security needs only a data source, so the user id and password arguments are
      // ignored in this branch and stay empty.
      if (pIntegratedSecurity && !string.IsNullOrEmpty(pDataSource))
      {
        dataSource = pDataSource;
        initialCatalog = pInitialCatalog;
        integratedSecurity = pIntegratedSecurity;
        connection = (type == DBType.Oracle) ? BuildOracleConnectionString() : BuildMSSQLConnectionString();
      }
      else if (!string.IsNullOrEmpty(pUserId) && !string.IsNullOrEmpty(pPassword) && !string.IsNullOrEmpty(pDataSource))
      {
        // This branch is for a login with user id, password and data source all non-empty.
        userId = pUserId;
        password = pPassword;
        dataSource = pDataSource;
        initialCatalog = pInitialCatalog;
        integratedSecurity = pIntegratedSecurity;
        connection = (type == DBType.Oracle) ? BuildOracleConnectionString() : BuildMSSQLConnectionString();
      }
      else
      {
        // On error only name, description, type and isDba are set, and connection stays an empty
        // string.
        errors = true;
      }
    }

    #region Private Methods

    #region Oracle connection string builders

    private string BuildOracleConnectionString()
    {
      return AppendOracleSpecificConnectionProperties(BuildBaseConnectionString());
    }

    private string BuildOracleConnectionString(XmlNodeList connectionProperties)
    {
      return AppendOracleSpecificConnectionProperties(BuildBaseConnectionString(connectionProperties));
    }

    private string AppendOracleSpecificConnectionProperties(StringBuilder builder)
    {
      // Appended after the base properties, so it always follows them in the string.
      AppendConnectionProperty(builder, "Min pool size", "0");

      // Example result: "Data Source = X; User Id = u; Password = p; Min pool size = 0; DBA
      // Privilege = SYSDBA".
      if (isDba) AppendConnectionProperty(builder, "DBA Privilege", "SYSDBA");

      return builder.ToString();
    }

    #endregion Oracle connection string builders

    #region MS SQL connection string builders

    private string BuildMSSQLConnectionString()
    {
      return AppendMSSQLSpecificProperties(BuildBaseConnectionString());
    }

    private string BuildMSSQLConnectionString(XmlNodeList connectionProperties)
    {
      return AppendMSSQLSpecificProperties(BuildBaseConnectionString(connectionProperties));
    }

    private string AppendMSSQLSpecificProperties(StringBuilder builder)
    {
      // MS SQL strings always end with "MultipleActiveResultSets = True".
      AppendConnectionProperty(builder, "MultipleActiveResultSets", "True");

      return builder.ToString();
    }

    #endregion MS SQL connection string builders

    /// <summary>
    /// Builds the base connection string.
    /// </summary>
    private StringBuilder BuildBaseConnectionString()
    {
      // Entries are added in a fixed order and empty values are left out. Integrated security
      // appears, as lower-case "true", only when it is set.
      StringBuilder builder = new StringBuilder();

      // Add data source
      if (!string.IsNullOrEmpty(dataSource)) AppendConnectionProperty(builder, "Data Source", dataSource);

      // Add User Id
      if (!string.IsNullOrEmpty(userId)) AppendConnectionProperty(builder, "User Id", userId);

      // Add password
      if (!string.IsNullOrEmpty(password)) AppendConnectionProperty(builder, "Password", password);

      // Add initial catalog
      if (!string.IsNullOrEmpty(initialCatalog)) AppendConnectionProperty(builder, "Initial Catalog", initialCatalog);

      // Add integrated security
      if (integratedSecurity) AppendConnectionProperty(builder, "Integrated Security", integratedSecurity.ToString().ToLower());

      return builder;
    }

    private StringBuilder BuildBaseConnectionString(XmlNodeList connectionProperties)
    {
      StringBuilder builder = new StringBuilder();

      foreach (XmlElement element in connectionProperties)
      {
        XmlAttribute nameAttribute = element.Attributes["Name"];

        // Elements without a Name attribute are skipped, and the two tablespace names are kept out
        // of the string by a case-sensitive comparison.
        if (nameAttribute != null && (!nameAttribute.Value.Equals("Data Tablespace") && !nameAttribute.Value.Equals("Index Tablespace")))
        {
          AppendConnectionProperty(builder, element);
        }
      }

      return builder;
    }

    private static void AppendConnectionProperty(StringBuilder builder, XmlElement item)
    {
      AppendConnectionProperty(builder, item.GetAttribute("Name"), item.GetAttribute("Value"));
    }

    private static void AppendConnectionProperty(StringBuilder builder, string name, string value)
    {
      // The separator goes only between entries, so the string never starts with "; ".
      if (builder.Length != 0)
      {
        builder.Append("; ");
      }

      builder.Append(name).Append(" = ").Append(value);
    }

    #endregion
    #region Properties
    public string Name
    {
      get { return name; }
      // Changing Name does not touch the connection string.
      internal set { name = value; }
    }
    public string Description
    {
      get { return description; }
    }
    public DBType Type
    {
      get { return type; }
    }
    public string Connection
    {
      get { return connection; }
      // Setting Connection replaces the built string without updating the typed fields.
      internal set { connection = value; }
    }
    public string UserId
    {
      get { return userId; }
    }
    public string Password
    {
      get { return password; }
    }
    public string DataSource
    {
      get { return dataSource; }
    }
    public string InitialCatalog
    {
      get { return initialCatalog; }
    }
    public bool IntegratedSecurity
    {
      get { return integratedSecurity; }
    }
    public bool HasErrors
    {
      get { return errors; }
    }
    public bool IsDBA
    {
      get { return isDba; }
      // Setting IsDBA does not rebuild the connection; an Oracle string picks up DBA Privilege
      // only when ChangeInitialCatalog runs afterwards.
      internal set { isDba = value; }
    }
    public string DataTablespace
    {
      get { return dataTablespace; }
      // Tablespaces never enter the connection string, so setting them needs no rebuild.
      set { dataTablespace = value; }
    }
    public string IndexTablespace
    {
      get { return indexTablespace; }
      set { indexTablespace = value; }
    }
    #endregion
  }
}
