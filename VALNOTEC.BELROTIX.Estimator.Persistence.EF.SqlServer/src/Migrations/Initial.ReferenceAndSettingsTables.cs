/*
 * Builds the starting SQL Server schema for the estimator in one EF Core migration. Up creates
 * twenty tables and then their indexes, and Down drops the same twenty tables. Seventeen tables
 * use an identity RowID as primary key, while Configurations, LogRecords and SchedulerSettings are
 * keyed on RowGUID. All twenty carry RowGUID and a nullable RowTS byte-array column, and all but
 * LogRecords also carry EntityStatus and created and last-updated audit columns. The only
 * relationship is UserRoles.UserID referencing the UserProfiles.UserID alternate key, and that
 * link fixes the order in which the two tables are created and dropped.
 */
using System;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer.Migrations
{
    [DbContext(typeof(SqlServerDbContext))]
    [Migration("20190524210800_Initial")]
    public partial class Initial : Migration
    {
        /// <summary>
        /// Upgrades the model.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Configurations is a key/value store. Rows are found by the string ID, which is at
            // most 100 characters and is made unique by IX_Configurations_ID further down, not by
            // the primary key. Value has no maxLength, so it becomes nvarchar(max) and has no size
            // limit. CreatedUserID is required, but both LastUpdated columns may be null, so a row
            // that has never been updated can still be inserted.
            migrationBuilder.CreateTable(
                name: "Configurations",
                columns: table => new
                {
                    RowGUID = table.Column<Guid>(),
                    RowTS = table.Column<byte[]>(nullable: true),
                    ID = table.Column<string>(maxLength: 100, nullable: false),
                    Value = table.Column<string>(nullable: true),
                    EntityStatus = table.Column<int>(nullable: false),
                    CreatedTimestamp = table.Column<DateTime>(nullable: false),
                    CreatedUserID = table.Column<string>(maxLength: 100, nullable: false),
                    LastUpdatedTimestamp = table.Column<DateTime>(nullable: true),
                    LastUpdatedUserID = table.Column<string>(maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    // No value-generation annotation is set on RowGUID, so SQL Server does not
                    // fill it in. Each insert must supply a Guid, and two rows with the same Guid
                    // are rejected by this key.
                    table.PrimaryKey("PK_Configurations", x => x.RowGUID);
                });

            // LoadStatus holds one row per recorded file load, with an identity RowID. RowGUID is
            // required here but is neither a key nor indexed, so the database does not enforce its
            // uniqueness. FileSizeInByte is a 32-bit int, which tops out at 2,147,483,647. A
            // 3,000,000,000-byte file therefore cannot be stored without changing the column to
            // long.
            migrationBuilder.CreateTable(
                name: "LoadStatus",
                columns: table => new
                {
                    RowID = table.Column<int>()
                        .Annotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn),
                    RowGUID = table.Column<Guid>(nullable: false),
                    RowTS = table.Column<byte[]>(nullable: true),
                    LastLoadTimestamp = table.Column<DateTime>(nullable: false),
                    LastLoadStatus = table.Column<int>(nullable: false),
                    FileSizeInByte = table.Column<int>(nullable: false),
                    FileTimestamp = table.Column<DateTime>(nullable: false),
                    FileName = table.Column<string>(nullable: true),
                    EntityStatus = table.Column<int>(nullable: false),
                    CreatedTimestamp = table.Column<DateTime>(nullable: false),
                    CreatedUserID = table.Column<string>(maxLength: 100, nullable: false),
                    LastUpdatedTimestamp = table.Column<DateTime>(nullable: true),
                    LastUpdatedUserID = table.Column<string>(maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    // The identity annotation above lets SQL Server number RowID on insert, by
                    // default starting at 1 and stepping by 1. Callers must leave the column
                    // unset.
                    table.PrimaryKey("PK_LoadStatus", x => x.RowID);
                });

            // LogRecords is the only table with no EntityStatus and no audit columns. Date is
            // required, while Logger (255) and Level (50) are bounded and nullable. Message and
            // Exception are unbounded nvarchar(max) columns. No index is created for this table
            // below, so any filter on Date or Level reads the whole table.
            migrationBuilder.CreateTable(
                name: "LogRecords",
                columns: table => new
                {
                    RowGUID = table.Column<Guid>(nullable: false),
                    RowTS = table.Column<byte[]>(nullable: true),
                    Date = table.Column<DateTime>(nullable: false),
                    Logger = table.Column<string>(maxLength: 255, nullable: true),
                    Level = table.Column<string>(maxLength: 50, nullable: true),
                    Message = table.Column<string>(nullable: true),
                    Exception = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    // The clustered key here is a Guid, and as with Configurations the inserting
                    // code has to provide the value.
                    table.PrimaryKey("PK_LogRecords", x => x.RowGUID);
                });

            // PlanStatus has exactly the same columns and types as LoadStatus but is a separate
            // table. A change to one table's shape, for example widening FileSizeInByte, has to be
            // repeated here by hand.
            migrationBuilder.CreateTable(
                name: "PlanStatus",
                columns: table => new
                {
                    RowID = table.Column<int>()
                        .Annotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn),
                    RowGUID = table.Column<Guid>(nullable: false),
                    RowTS = table.Column<byte[]>(nullable: true),
                    LastLoadTimestamp = table.Column<DateTime>(nullable: false),
                    LastLoadStatus = table.Column<int>(nullable: false),
                    FileSizeInByte = table.Column<int>(nullable: false),
                    FileTimestamp = table.Column<DateTime>(nullable: false),
                    FileName = table.Column<string>(nullable: true),
                    EntityStatus = table.Column<int>(nullable: false),
                    CreatedTimestamp = table.Column<DateTime>(nullable: false),
                    CreatedUserID = table.Column<string>(maxLength: 100, nullable: false),
                    LastUpdatedTimestamp = table.Column<DateTime>(nullable: true),
                    LastUpdatedUserID = table.Column<string>(maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    // As in LoadStatus, only RowID is keyed, and neither FileName nor RowGUID is
                    // constrained to be unique.
                    table.PrimaryKey("PK_PlanStatus", x => x.RowID);
                });

            // ReferenceAirPortToCityMap links an Airport code to a City. Both columns are required
            // and limited to 20 characters, which also keeps them small enough to serve as index
            // keys below.
            migrationBuilder.CreateTable(
                name: "ReferenceAirPortToCityMap",
                columns: table => new
                {
                    RowID = table.Column<int>()
                        .Annotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn),
                    RowGUID = table.Column<Guid>(nullable: false),
                    RowTS = table.Column<byte[]>(nullable: true),
                    Airport = table.Column<string>(maxLength: 20, nullable: false),
                    City = table.Column<string>(maxLength: 20, nullable: false),
                    EntityStatus = table.Column<int>(nullable: false),
                    CreatedTimestamp = table.Column<DateTime>(nullable: false),
                    CreatedUserID = table.Column<string>(maxLength: 100, nullable: false),
                    LastUpdatedTimestamp = table.Column<DateTime>(nullable: true),
                    LastUpdatedUserID = table.Column<string>(maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    // Rows are keyed by identity RowID. The rule that matters for lookups, one row
                    // per Airport, comes from the unique index created later.
                    table.PrimaryKey("PK_ReferenceAirPortToCityMap", x => x.RowID);
                });

            // ReferenceFuses stores Length as a string, so ordering by it is textual: "100" sorts
            // before "20". StartDate and EndDate use the SQL Server date type, which keeps only
            // the day, so a value of 14:30 on some day is stored as that day with no time.
            // OffLayout is nullable with a default of false. An insert that omits the column gets
            // 0, but an explicit NULL is still accepted.
            migrationBuilder.CreateTable(
                name: "ReferenceFuses",
                columns: table => new
                {
                    RowID = table.Column<int>()
                        .Annotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn),
                    RowGUID = table.Column<Guid>(nullable: false),
                    RowTS = table.Column<byte[]>(nullable: true),
                    Name = table.Column<string>(maxLength: 20, nullable: false),
                    Length = table.Column<string>(maxLength: 20, nullable: false),
                    Comments = table.Column<string>(maxLength: 100, nullable: true),
                    OrderCode = table.Column<string>(maxLength: 50, nullable: true),
                    Parentage = table.Column<string>(maxLength: 100, nullable: true),
                    Category = table.Column<string>(maxLength: 20, nullable: true),
                    CargoFlag = table.Column<string>(maxLength: 5, nullable: true),
                    TransFlag = table.Column<string>(maxLength: 10, nullable: true),
                    UseFlag = table.Column<string>(maxLength: 10, nullable: true),
                    StartDate = table.Column<DateTime>(type: "date", nullable: true),
                    EndDate = table.Column<DateTime>(type: "date", nullable: true),
                    OffLayout = table.Column<bool>(nullable: true, defaultValue: false),
                    EntityStatus = table.Column<int>(nullable: false),
                    CreatedTimestamp = table.Column<DateTime>(nullable: false),
                    CreatedUserID = table.Column<string>(maxLength: 100, nullable: false),
                    LastUpdatedTimestamp = table.Column<DateTime>(nullable: true),
                    LastUpdatedUserID = table.Column<string>(maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    // Name is the business key; its uniqueness comes from IX_ReferenceFuses_Name,
                    // not from this primary key.
                    table.PrimaryKey("PK_ReferenceFuses", x => x.RowID);
                });

            // ReferenceGhaInProgressLogs requires Inputs and Outputs, both nvarchar(max), so an
            // empty string rather than null must be written when there is nothing to record.
            // TimeTaken and ResponseAwaitedFor have no column type given. The EF Core SQL Server
            // provider then uses decimal(18,2), keeping two digits after the point. No index is
            // defined for this table.
            migrationBuilder.CreateTable(
                name: "ReferenceGhaInProgressLogs",
                columns: table => new
                {
                    RowID = table.Column<int>()
                        .Annotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn),
                    RowGUID = table.Column<Guid>(nullable: false),
                    RowTS = table.Column<byte[]>(nullable: true),
                    Type = table.Column<string>(maxLength: 50, nullable: false),
                    Action = table.Column<string>(maxLength: 15, nullable: false),
                    OrderedBy = table.Column<string>(maxLength: 100, nullable: false),
                    Inputs = table.Column<string>(nullable: false),
                    Outputs = table.Column<string>(nullable: false),
                    Source = table.Column<string>(maxLength: 50, nullable: true),
                    TimeTaken = table.Column<decimal>(nullable: false),
                    ResponseAwaitedFor = table.Column<decimal>(nullable: false),
                    EntityStatus = table.Column<int>(nullable: false),
                    CreatedTimestamp = table.Column<DateTime>(nullable: false),
                    CreatedUserID = table.Column<string>(maxLength: 100, nullable: false),
                    LastUpdatedTimestamp = table.Column<DateTime>(nullable: true),
                    LastUpdatedUserID = table.Column<string>(maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    // The primary key is the only constraint, so identical log entries can be
                    // stored any number of times.
                    table.PrimaryKey("PK_ReferenceGhaInProgressLogs", x => x.RowID);
                });

            // ReferenceIscPortMap ties a Fleet and Hub to a location code and its coordinates.
            // LocationLatitude and LocationLongitude are double, which SQL Server stores as 8-byte
            // float. Fleet, Hub and LocationIATA are required and capped at 20 characters because
            // all three take part in the indexes below.
            migrationBuilder.CreateTable(
                name: "ReferenceIscPortMap",
                columns: table => new
                {
                    RowID = table.Column<int>()
                        .Annotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn),
                    RowGUID = table.Column<Guid>(nullable: false),
                    RowTS = table.Column<byte[]>(nullable: true),
                    Fleet = table.Column<string>(maxLength: 20, nullable: false),
                    Hub = table.Column<string>(maxLength: 20, nullable: false),
                    LocationIATA = table.Column<string>(maxLength: 20, nullable: false),
                    LocationLatitude = table.Column<double>(nullable: false),
                    LocationLongitude = table.Column<double>(nullable: false),
                    EntityStatus = table.Column<int>(nullable: false),
                    CreatedTimestamp = table.Column<DateTime>(nullable: false),
                    CreatedUserID = table.Column<string>(maxLength: 100, nullable: false),
                    LastUpdatedTimestamp = table.Column<DateTime>(nullable: true),
                    LastUpdatedUserID = table.Column<string>(maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    // Besides this key, the table gets four indexes further down, one of them
                    // unique over Fleet, Hub and LocationIATA.
                    table.PrimaryKey("PK_ReferenceIscPortMap", x => x.RowID);
                });

            // ReferenceMaterialPrice holds one price per Type, Origin and Material. Product,
            // IsActive and the date-only StartDate and EndDate are not part of the unique index
            // below. Two rows that differ only in their date range or Product are therefore
            // rejected as duplicates. Price is required, Margin is optional, and both get the
            // provider's default decimal(18,2) mapping.
            migrationBuilder.CreateTable(
                name: "ReferenceMaterialPrice",
                columns: table => new
                {
                    RowID = table.Column<int>()
                        .Annotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn),
                    RowGUID = table.Column<Guid>(nullable: false),
                    RowTS = table.Column<byte[]>(nullable: true),
                    Type = table.Column<string>(maxLength: 50, nullable: false),
                    Origin = table.Column<string>(maxLength: 50, nullable: false),
                    Material = table.Column<string>(maxLength: 50, nullable: false),
                    IsActive = table.Column<bool>(nullable: false),
                    StartDate = table.Column<DateTime>(type: "date", nullable: true),
                    EndDate = table.Column<DateTime>(type: "date", nullable: true),
                    Product = table.Column<string>(maxLength: 20, nullable: false),
                    Price = table.Column<decimal>(nullable: false),
                    Margin = table.Column<decimal>(nullable: true),
                    EntityStatus = table.Column<int>(nullable: false),
                    CreatedTimestamp = table.Column<DateTime>(nullable: false),
                    CreatedUserID = table.Column<string>(maxLength: 100, nullable: false),
                    LastUpdatedTimestamp = table.Column<DateTime>(nullable: true),
                    LastUpdatedUserID = table.Column<string>(maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    // The identity RowID is the physical key, while the three-column unique index
                    // defines which rows may coexist.
                    table.PrimaryKey("PK_ReferenceMaterialPrice", x => x.RowID);
                });

            // ReferenceProcessCost keeps one row per Fleet and Country pair, as enforced by the
            // unique index below. Every cost component is a nullable decimal, so a null (no value)
            // and 0 stay distinct, and reading code has to handle both. The component columns are
            // used with the exact spelling and casing given here.
            migrationBuilder.CreateTable(
                name: "ReferenceProcessCost",
                columns: table => new
                {
                    RowID = table.Column<int>()
                        .Annotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn),
                    RowGUID = table.Column<Guid>(nullable: false),
                    RowTS = table.Column<byte[]>(nullable: true),
                    Fleet = table.Column<string>(maxLength: 20, nullable: false),
                    Country = table.Column<string>(maxLength: 50, nullable: false),
                    BASE_SD_AQ = table.Column<decimal>(nullable: true),
                    BASE_SD_SLUICE = table.Column<decimal>(nullable: true),
                    BASE_SHELL_LINE = table.Column<decimal>(nullable: true),
                    BASE_MIX = table.Column<decimal>(nullable: true),
                    BASE_BD = table.Column<decimal>(nullable: true),
                    LOCAL_REPAIR = table.Column<decimal>(nullable: true),
                    LOCAL_WELDING = table.Column<decimal>(nullable: true),
                    LOCAL_CLEANING = table.Column<decimal>(nullable: true),
                    SCAR_ASSESSMENT = table.Column<decimal>(nullable: true),
                    FITTING_B_UNIT = table.Column<decimal>(nullable: true),
                    REPAIR_SLUICE = table.Column<decimal>(nullable: true),
                    INSPECTON = table.Column<decimal>(nullable: true),
                    SCRAP_ALLOWANCE_RATE = table.Column<decimal>(nullable: true),
                    MIX = table.Column<decimal>(nullable: true),
                    OVERHEAD = table.Column<decimal>(nullable: true),
                    OVERHAUL_MRO = table.Column<decimal>(nullable: true),
                    OVERHAUL_BPC = table.Column<decimal>(nullable: true),
                    OVERHAUL_LABOUR = table.Column<decimal>(nullable: true),
                    OVERHAUL_BER = table.Column<decimal>(nullable: true),
                    OVERHAUL_COG = table.Column<decimal>(nullable: true),
                    OVERHAUL_BER_SCAR = table.Column<decimal>(nullable: true),
                    OVERHAUL_COG_SCAR = table.Column<decimal>(nullable: true),
                    OVERHAUL_CLEANING = table.Column<decimal>(nullable: true),
                    PARTIAL_OVERHAUL_MRO = table.Column<decimal>(nullable: true),
                    PARTIAL_OVERHAUL_BPC_SL = table.Column<decimal>(nullable: true),
                    PARTIAL_OVERHAUL_BPC_PRIMER = table.Column<decimal>(nullable: true),
                    PARTIAL_OVERHAUL_BPC_TOPCOAT = table.Column<decimal>(nullable: true),
                    PARTIAL_OVERHAUL_BPC_SWAP = table.Column<decimal>(nullable: true),
                    PARTIAL_OVERHAUL_LABOUR = table.Column<decimal>(nullable: true),
                    PARTIAL_OVERHAUL_BER = table.Column<decimal>(nullable: true),
                    PARTIAL_OVERHAUL_COG = table.Column<decimal>(nullable: true),
                    PARTIAL_OVERHAUL_BER_SCAR = table.Column<decimal>(nullable: true),
                    PARTIAL_OVERHAUL_COG_SCAR = table.Column<decimal>(nullable: true),
                    PARTIAL_OVERHAUL_CLEANING = table.Column<decimal>(nullable: true),
                    EntityStatus = table.Column<int>(nullable: false),
                    CreatedTimestamp = table.Column<DateTime>(nullable: false),
                    CreatedUserID = table.Column<string>(maxLength: 100, nullable: false),
                    LastUpdatedTimestamp = table.Column<DateTime>(nullable: true),
                    LastUpdatedUserID = table.Column<string>(maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    // Lookups by Fleet and Country use IX_ReferenceProcessCost_Fleet_Country
                    // rather than this RowID key.
                    table.PrimaryKey("PK_ReferenceProcessCost", x => x.RowID);
                });

            // ReferenceRent gives a rate per AircraftType and Frequency. DailyRate and MonthlyRate
            // are both nullable, so a row may carry either rate, both, or neither. Nothing here
            // ties the choice of rate to the Frequency value.
            migrationBuilder.CreateTable(
                name: "ReferenceRent",
                columns: table => new
                {
                    RowID = table.Column<int>()
                        .Annotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn),
                    RowGUID = table.Column<Guid>(nullable: false),
                    RowTS = table.Column<byte[]>(nullable: true),
                    AircraftType = table.Column<string>(maxLength: 20, nullable: false),
                    Frequency = table.Column<string>(maxLength: 20, nullable: false),
                    DailyRate = table.Column<decimal>(nullable: true),
                    MonthlyRate = table.Column<decimal>(nullable: true),
                    EntityStatus = table.Column<int>(nullable: false),
                    CreatedTimestamp = table.Column<DateTime>(nullable: false),
                    CreatedUserID = table.Column<string>(maxLength: 100, nullable: false),
                    LastUpdatedTimestamp = table.Column<DateTime>(nullable: true),
                    LastUpdatedUserID = table.Column<string>(maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    // At most one row exists for each AircraftType and Frequency pair, through the
                    // unique index created later.
                    table.PrimaryKey("PK_ReferenceRent", x => x.RowID);
                });

            // ReferenceSwiftCalendar records check events per bar code. All four estimated and
            // actual date columns are required. An event that has not yet started or ended still
            // has to be given some ACTUAL_START_DATE and ACTUAL_END_DATE value. CHK_EVENT_YEAR,
            // CHK_EVENT_MONTH and CHK_EVENT_WEEK are plain ints with no check constraint, so the
            // database accepts any integer in them.
            migrationBuilder.CreateTable(
                name: "ReferenceSwiftCalendar",
                columns: table => new
                {
                    RowID = table.Column<int>()
                        .Annotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn),
                    RowGUID = table.Column<Guid>(nullable: false),
                    RowTS = table.Column<byte[]>(nullable: true),
                    BAR_CODE_NO = table.Column<string>(maxLength: 20, nullable: false),
                    CHK_EVENT_TYPE = table.Column<string>(maxLength: 20, nullable: false),
                    CHK_EVENT_NAME = table.Column<string>(maxLength: 20, nullable: false),
                    CHK_EVENT_YEAR = table.Column<int>(nullable: false),
                    CHK_EVENT_MONTH = table.Column<int>(nullable: false),
                    CHK_EVENT_WEEK = table.Column<int>(nullable: false),
                    ESTIMATED_START_DATE = table.Column<DateTime>(nullable: false),
                    ESTIMATED_END_DATE = table.Column<DateTime>(nullable: false),
                    ACTUAL_START_DATE = table.Column<DateTime>(nullable: false),
                    ACTUAL_END_DATE = table.Column<DateTime>(nullable: false),
                    EntityStatus = table.Column<int>(nullable: false),
                    CreatedTimestamp = table.Column<DateTime>(nullable: false),
                    CreatedUserID = table.Column<string>(maxLength: 100, nullable: false),
                    LastUpdatedTimestamp = table.Column<DateTime>(nullable: true),
                    LastUpdatedUserID = table.Column<string>(maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    // Only RowID is unique; BAR_CODE_NO, CHK_EVENT_NAME and CreatedTimestamp get
                    // non-unique indexes below, so repeated bar codes and event names are allowed.
                    table.PrimaryKey("PK_ReferenceSwiftCalendar", x => x.RowID);
                });

            // ReferenceSwiftLaborCost gives a price in hours for a ProcessCode and Fleet,
            // optionally narrowed by AirportGroup and the five-character
            // NonShopWorthyEstimationFlag. Both of those narrowing columns are nullable, which
            // affects the unique index over all four columns below.
            migrationBuilder.CreateTable(
                name: "ReferenceSwiftLaborCost",
                columns: table => new
                {
                    RowID = table.Column<int>()
                        .Annotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn),
                    RowGUID = table.Column<Guid>(nullable: false),
                    RowTS = table.Column<byte[]>(nullable: true),
                    ProcessCode = table.Column<string>(maxLength: 20, nullable: false),
                    AirportGroup = table.Column<string>(maxLength: 20, nullable: true),
                    Fleet = table.Column<string>(maxLength: 20, nullable: false),
                    NonShopWorthyEstimationFlag = table.Column<string>(maxLength: 5, nullable: true),
                    PriceInHours = table.Column<decimal>(nullable: true),
                    EntityStatus = table.Column<int>(nullable: false),
                    CreatedTimestamp = table.Column<DateTime>(nullable: false),
                    CreatedUserID = table.Column<string>(maxLength: 100, nullable: false),
                    LastUpdatedTimestamp = table.Column<DateTime>(nullable: true),
                    LastUpdatedUserID = table.Column<string>(maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    // The four-column unique index below, not this key, controls which labour-cost
                    // rows may coexist.
                    table.PrimaryKey("PK_ReferenceSwiftLaborCost", x => x.RowID);
                });

            // ReferenceSwiftMaterialCost is the one table whose identity RowID is long, so it maps
            // to bigint. That gives a ceiling of 9,223,372,036,854,775,807 instead of the
            // 2,147,483,647 of the int identities elsewhere. PriceInDollars is nullable and gets
            // the default decimal(18,2) mapping.
            migrationBuilder.CreateTable(
                name: "ReferenceSwiftMaterialCost",
                columns: table => new
                {
                    RowID = table.Column<long>()
                        .Annotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn),
                    RowGUID = table.Column<Guid>(nullable: false),
                    RowTS = table.Column<byte[]>(nullable: true),
                    BarcodeNumber = table.Column<string>(maxLength: 20, nullable: false),
                    Material = table.Column<string>(maxLength: 20, nullable: false),
                    SubMaterial = table.Column<string>(maxLength: 20, nullable: false),
                    NonShopWorthyEstimationFlag = table.Column<string>(maxLength: 5, nullable: true),
                    PriceInDollars = table.Column<decimal>(nullable: true),
                    EntityStatus = table.Column<int>(nullable: false),
                    CreatedTimestamp = table.Column<DateTime>(nullable: false),
                    CreatedUserID = table.Column<string>(maxLength: 100, nullable: false),
                    LastUpdatedTimestamp = table.Column<DateTime>(nullable: true),
                    LastUpdatedUserID = table.Column<string>(maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    // Rows are identified by this bigint key. Uniqueness of the barcode, material,
                    // sub-material and flag combination comes from the index further down.
                    table.PrimaryKey("PK_ReferenceSwiftMaterialCost", x => x.RowID);
                });

            // ReferenceTAT holds turnaround estimates. TATEstimate is stored as text of up to 20
            // characters, not as a number or duration. Unlike the two Swift cost tables,
            // NonShopWorthyEstimationFlag is required here. No index is created for this table, so
            // duplicate Processcode rows are accepted.
            migrationBuilder.CreateTable(
                name: "ReferenceTAT",
                columns: table => new
                {
                    RowID = table.Column<int>()
                        .Annotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn),
                    RowGUID = table.Column<Guid>(nullable: false),
                    RowTS = table.Column<byte[]>(nullable: true),
                    Processcode = table.Column<string>(maxLength: 20, nullable: false),
                    TATEstimateCategory = table.Column<string>(maxLength: 20, nullable: false),
                    TATEstimate = table.Column<string>(maxLength: 20, nullable: false),
                    NonShopWorthyEstimationFlag = table.Column<string>(maxLength: 5, nullable: false),
                    EntityStatus = table.Column<int>(nullable: false),
                    CreatedTimestamp = table.Column<DateTime>(nullable: false),
                    CreatedUserID = table.Column<string>(maxLength: 100, nullable: false),
                    LastUpdatedTimestamp = table.Column<DateTime>(nullable: true),
                    LastUpdatedUserID = table.Column<string>(maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    // This identity key is the table's only constraint.
                    table.PrimaryKey("PK_ReferenceTAT", x => x.RowID);
                });

            // ReferenceTransLaborCost is keyed for lookups by Currency alone, made unique below,
            // so there is exactly one rate row per currency. Labour_local is required, and the
            // activity rates that follow are nullable decimals using the default decimal(18,2)
            // mapping.
            migrationBuilder.CreateTable(
                name: "ReferenceTransLaborCost",
                columns: table => new
                {
                    RowID = table.Column<int>()
                        .Annotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn),
                    RowGUID = table.Column<Guid>(nullable: false),
                    RowTS = table.Column<byte[]>(nullable: true),
                    Currency = table.Column<string>(maxLength: 50, nullable: false),
                    Labour_local = table.Column<decimal>(nullable: false),
                    SD_AQ = table.Column<decimal>(nullable: true),
                    SD_SLUICE = table.Column<decimal>(nullable: true),
                    SHELL_LINE = table.Column<decimal>(nullable: true),
                    MIX = table.Column<decimal>(nullable: true),
                    BD = table.Column<decimal>(nullable: true),
                    REPAIR = table.Column<decimal>(nullable: true),
                    WELDING = table.Column<decimal>(nullable: true),
                    CLEANING_EQ = table.Column<decimal>(nullable: true),
                    ASSESSMENT = table.Column<decimal>(nullable: true),
                    FITTING = table.Column<decimal>(nullable: true),
                    REPAIR_SLUICE = table.Column<decimal>(nullable: true),
                    INSPECTION = table.Column<decimal>(nullable: true),
                    OVERHAUL_LABOUR = table.Column<decimal>(nullable: true),
                    PARTIAL_OVERHAUL_LABOUR = table.Column<decimal>(nullable: true),
                    EntityStatus = table.Column<int>(nullable: false),
                    CreatedTimestamp = table.Column<DateTime>(nullable: false),
                    CreatedUserID = table.Column<string>(maxLength: 100, nullable: false),
                    LastUpdatedTimestamp = table.Column<DateTime>(nullable: true),
                    LastUpdatedUserID = table.Column<string>(maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    // Queries by Currency rely on the unique IX_ReferenceTransLaborCost_Currency
                    // index rather than on RowID.
                    table.PrimaryKey("PK_ReferenceTransLaborCost", x => x.RowID);
                });

            // ReferenceTransMaterialCost has the same Fleet and Country key pair as
            // ReferenceProcessCost, with one row per pair enforced below. Material_local is the
            // only required cost column; MaterialBase and every per-activity amount are nullable
            // decimals. Each column name, including its mix of casing and underscores, is used
            // exactly as given here.
            migrationBuilder.CreateTable(
                name: "ReferenceTransMaterialCost",
                columns: table => new
                {
                    RowID = table.Column<int>()
                        .Annotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn),
                    RowGUID = table.Column<Guid>(nullable: false),
                    RowTS = table.Column<byte[]>(nullable: true),
                    Fleet = table.Column<string>(maxLength: 20, nullable: false),
                    Country = table.Column<string>(maxLength: 50, nullable: false),
                    MaterialBase = table.Column<decimal>(nullable: true),
                    Material_local = table.Column<decimal>(nullable: false),
                    ChemicalStripping = table.Column<decimal>(nullable: true),
                    MechanicalStripping = table.Column<decimal>(nullable: true),
                    ResidueStrip = table.Column<decimal>(nullable: true),
                    BarrierMaterialROSH = table.Column<decimal>(nullable: true),
                    ClearCoatROSH = table.Column<decimal>(nullable: true),
                    PebbleBlast = table.Column<decimal>(nullable: true),
                    LiquidBlast = table.Column<decimal>(nullable: true),
                    Spot_repair = table.Column<decimal>(nullable: true),
                    Rejoint = table.Column<decimal>(nullable: true),
                    Windows = table.Column<decimal>(nullable: true),
                    Flush = table.Column<decimal>(nullable: true),
                    Radome = table.Column<decimal>(nullable: true),
                    FNG_repair = table.Column<decimal>(nullable: true),
                    Spot_repair_welding = table.Column<decimal>(nullable: true),
                    Floor_cutout_welding = table.Column<decimal>(nullable: true),
                    Skin_cutout_welding = table.Column<decimal>(nullable: true),
                    Corrosion_cleaning = table.Column<decimal>(nullable: true),
                    One_Hour_Test_burnthrough_Ins = table.Column<decimal>(nullable: true),
                    NDT_Inspection = table.Column<decimal>(nullable: true),
                    Repainting = table.Column<decimal>(nullable: true),
                    SD_AQ = table.Column<decimal>(nullable: true),
                    SD_SLUICE = table.Column<decimal>(nullable: true),
                    Pick_list = table.Column<decimal>(nullable: true),
                    Interface_panel = table.Column<decimal>(nullable: true),
                    FITTINGS_LAYOUT = table.Column<decimal>(nullable: true),
                    Interior_damage = table.Column<decimal>(nullable: true),
                    Fi_cleaning = table.Column<decimal>(nullable: true),
                    Cracked_Panel = table.Column<decimal>(nullable: true),
                    Edge_seal_repair = table.Column<decimal>(nullable: true),
                    DYFORM = table.Column<decimal>(nullable: true),
                    Scuff_strip = table.Column<decimal>(nullable: true),
                    Mod_shrouds = table.Column<decimal>(nullable: true),
                    Electrical_MRO = table.Column<decimal>(nullable: true),
                    Apollo = table.Column<decimal>(nullable: true),
                    APU_DOORS = table.Column<decimal>(nullable: true),
                    No_Desiccant = table.Column<decimal>(nullable: true),
                    ADDED_LAYERS_BARRIER_MATERIAL = table.Column<decimal>(nullable: true),
                    PRESSURE_TEST = table.Column<decimal>(nullable: true),
                    FWD_DOOR_SEAL = table.Column<decimal>(nullable: true),
                    AFT_DOOR_SEAL = table.Column<decimal>(nullable: true),
                    DOOR_AFT_FULL_SEAL = table.Column<decimal>(nullable: true),
                    SLATS = table.Column<decimal>(nullable: true),
                    SLAT_BAY = table.Column<decimal>(nullable: true),
                    TENTS = table.Column<decimal>(nullable: true),
                    ECS = table.Column<decimal>(nullable: true),
                    HOPPER_COLLAR_CUT_OUT_WELDING = table.Column<decimal>(nullable: true),
                    DUCT_WELDING = table.Column<decimal>(nullable: true),
                    FWD_PRESSURE_BULKHEAD_WELD = table.Column<decimal>(nullable: true),
                    AFT_PRESSURE_BULKHEAD_WELD = table.Column<decimal>(nullable: true),
                    GALLEY = table.Column<decimal>(nullable: true),
                    LAV = table.Column<decimal>(nullable: true),
                    LAV_FLOOR_PANEL = table.Column<decimal>(nullable: true),
                    Pax_seats = table.Column<decimal>(nullable: true),
                    FG_cargo_restraints = table.Column<decimal>(nullable: true),
                    Pax_doors = table.Column<decimal>(nullable: true),
                    Cargo_liners = table.Column<decimal>(nullable: true),
                    PSU_PURSER_STATION = table.Column<decimal>(nullable: true),
                    Fwd_cargo_door = table.Column<decimal>(nullable: true),
                    Aft_cargo_door = table.Column<decimal>(nullable: true),
                    MAIN_DOORS_PANELS = table.Column<decimal>(nullable: true),
                    Wheel_Wells = table.Column<decimal>(nullable: true),
                    ADDED_LAYERS_CLEAR_COAT = table.Column<decimal>(nullable: true),
                    PRIMER_TOPCOAT = table.Column<decimal>(nullable: true),
                    CHROMATE_CONVERSION_COATING = table.Column<decimal>(nullable: true),
                    AMBER_EDGING = table.Column<decimal>(nullable: true),
                    WHITE_EDGING = table.Column<decimal>(nullable: true),
                    DOOR_ACTUATOR_PAINTING = table.Column<decimal>(nullable: true),
                    NOMEX_REPLACEMENT = table.Column<decimal>(nullable: true),
                    LAMINATE_CORE_REPLACEMENT = table.Column<decimal>(nullable: true),
                    HONEYCOMB_REPAIR = table.Column<decimal>(nullable: true),
                    METER_COVER = table.Column<decimal>(nullable: true),
                    PAX_SEAT_REPLACE_THERAPON_MASK_REPLACMENT = table.Column<decimal>(nullable: true),
                    EntityStatus = table.Column<int>(nullable: false),
                    CreatedTimestamp = table.Column<DateTime>(nullable: false),
                    CreatedUserID = table.Column<string>(maxLength: 100, nullable: false),
                    LastUpdatedTimestamp = table.Column<DateTime>(nullable: true),
                    LastUpdatedUserID = table.Column<string>(maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    // Besides this key, the only constraint is the unique Fleet and Country index
                    // created near the end of Up.
                    table.PrimaryKey("PK_ReferenceTransMaterialCost", x => x.RowID);
                });

            // SchedulerSettings follows the Configurations layout, keyed on a supplied RowGUID
            // with a unique 100-character ID. In place of Value it holds a required LastRun
            // timestamp, so each row must be written with some date even before its first run.
            migrationBuilder.CreateTable(
                name: "SchedulerSettings",
                columns: table => new
                {
                    RowGUID = table.Column<Guid>(),
                    RowTS = table.Column<byte[]>(nullable: true),
                    ID = table.Column<string>(maxLength: 100, nullable: false),
                    LastRun = table.Column<DateTime>(nullable: false),
                    EntityStatus = table.Column<int>(nullable: false),
                    CreatedTimestamp = table.Column<DateTime>(nullable: false),
                    CreatedUserID = table.Column<string>(maxLength: 100, nullable: false),
                    LastUpdatedTimestamp = table.Column<DateTime>(nullable: true),
                    LastUpdatedUserID = table.Column<string>(maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    // As with Configurations, RowGUID has no generated default, and lookups by ID
                    // go through IX_SchedulerSettings_ID.
                    table.PrimaryKey("PK_SchedulerSettings", x => x.RowGUID);
                });

            // UserProfiles is the principal side of the only foreign key in this migration, so it
            // is created before UserRoles. UserID, FirstName, LastName and Email are required and
            // capped at 100 characters. ContactNo is optional and limited to 20.
            migrationBuilder.CreateTable(
                name: "UserProfiles",
                columns: table => new
                {
                    RowID = table.Column<int>()
                        .Annotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn),
                    RowGUID = table.Column<Guid>(nullable: false),
                    RowTS = table.Column<byte[]>(nullable: true),
                    UserID = table.Column<string>(maxLength: 100, nullable: false),
                    FirstName = table.Column<string>(maxLength: 100, nullable: false),
                    LastName = table.Column<string>(maxLength: 100, nullable: false),
                    Email = table.Column<string>(maxLength: 100, nullable: false),
                    ContactNo = table.Column<string>(maxLength: 20, nullable: true),
                    EntityStatus = table.Column<int>(nullable: false),
                    CreatedTimestamp = table.Column<DateTime>(nullable: false),
                    CreatedUserID = table.Column<string>(maxLength: 100, nullable: false),
                    LastUpdatedTimestamp = table.Column<DateTime>(nullable: true),
                    LastUpdatedUserID = table.Column<string>(maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    // RowID is the primary key, but other tables point at UserID, not at RowID.
                    table.PrimaryKey("PK_UserProfiles", x => x.RowID);
                    // The unique constraint makes UserID an alternate key, which gives the foreign
                    // key on UserRoles a key column in UserProfiles to reference. SQL Server only
                    // allows a foreign key to point at a primary key or a unique column.
                    table.UniqueConstraint("AK_UserProfiles_UserID", x => x.UserID);
                });

            // UserRoles gives each user zero or more named roles of up to 50 characters. Its
            // UserID column refers to UserProfiles.UserID rather than to the profile's RowID.
            migrationBuilder.CreateTable(
                name: "UserRoles",
                columns: table => new
                {
                    RowID = table.Column<int>()
                        .Annotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn),
                    RowGUID = table.Column<Guid>(nullable: false),
                    RowTS = table.Column<byte[]>(nullable: true),
                    UserID = table.Column<string>(maxLength: 100, nullable: false),
                    Role = table.Column<string>(maxLength: 50, nullable: false),
                    EntityStatus = table.Column<int>(nullable: false),
                    CreatedTimestamp = table.Column<DateTime>(nullable: false),
                    CreatedUserID = table.Column<string>(maxLength: 100, nullable: false),
                    LastUpdatedTimestamp = table.Column<DateTime>(nullable: true),
                    LastUpdatedUserID = table.Column<string>(maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    // RowID is the physical key, and the pair of UserID and Role is kept unique by
                    // IX_UserRoles_UserID_Role below.
                    table.PrimaryKey("PK_UserRoles", x => x.RowID);
                    // With Cascade, deleting a UserProfiles row also deletes all UserRoles rows
                    // carrying its UserID. No onUpdate is passed, so EF Core uses NoAction.
                    // Changing a profile's UserID while roles still point at it is then rejected
                    // by SQL Server.
                    table.ForeignKey(
                        name: "FK_UserRoles_UserProfiles_UserID",
                        column: x => x.UserID,
                        principalTable: "UserProfiles",
                        principalColumn: "UserID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each configuration ID may appear only once, so a second insert with the same ID
            // fails rather than creating a competing value. The 100-character limit keeps the key
            // at 200 bytes, well within SQL Server's index key size limit.
            migrationBuilder.CreateIndex(
                name: "IX_Configurations_ID",
                table: "Configurations",
                column: "ID",
                unique: true);

            // Each Airport may appear in only one row, so an airport maps to a single city.
            migrationBuilder.CreateIndex(
                name: "IX_ReferenceAirPortToCityMap_Airport",
                table: "ReferenceAirPortToCityMap",
                column: "Airport",
                unique: true);

            // City is indexed without uniqueness, so many airports can share one city and lookups
            // from city to airports still use an index.
            migrationBuilder.CreateIndex(
                name: "IX_ReferenceAirPortToCityMap_City",
                table: "ReferenceAirPortToCityMap",
                column: "City");

            // Fuse Name must be unique across all rows, whatever their StartDate, EndDate or
            // EntityStatus values.
            migrationBuilder.CreateIndex(
                name: "IX_ReferenceFuses_Name",
                table: "ReferenceFuses",
                column: "Name",
                unique: true);

            // This single-column Fleet index serves queries filtered by fleet alone.
            migrationBuilder.CreateIndex(
                name: "IX_ReferenceIscPortMap_Fleet",
                table: "ReferenceIscPortMap",
                column: "Fleet");

            // Only one row may exist per Fleet, Hub and LocationIATA combination. All three
            // columns are non-null, so no NULL comparisons arise in this key.
            migrationBuilder.CreateIndex(
                name: "IX_ReferenceIscPortMap_Fleet_Hub_LocationIATA",
                table: "ReferenceIscPortMap",
                columns: new[] { "Fleet", "Hub", "LocationIATA" },
                unique: true);

            // A non-unique index on Fleet plus LocationIATA. Together with the unique index above,
            // it allows the same fleet and location under different hubs.
            migrationBuilder.CreateIndex(
                name: "IX_ReferenceIscPortMap_Fleet_LocationIATA",
                table: "ReferenceIscPortMap",
                columns: new[] { "Fleet", "LocationIATA" });

            // LocationIATA is indexed on its own for lookups that do not know the fleet.
            migrationBuilder.CreateIndex(
                name: "IX_ReferenceIscPortMap_LocationIATA",
                table: "ReferenceIscPortMap",
                column: "LocationIATA");

            // The triple Type, Origin and Material must be unique. For example, two rows with the
            // same triple but different Product values or date ranges cannot both be inserted.
            migrationBuilder.CreateIndex(
                name: "IX_ReferenceMaterialPrice_Type_Origin_Material",
                table: "ReferenceMaterialPrice",
                columns: new[] { "Type", "Origin", "Material" },
                unique: true);

            // One process-cost row per Fleet and Country. Both columns are required, so every row
            // takes part in this uniqueness check.
            migrationBuilder.CreateIndex(
                name: "IX_ReferenceProcessCost_Fleet_Country",
                table: "ReferenceProcessCost",
                columns: new[] { "Fleet", "Country" },
                unique: true);

            // One rent row per AircraftType and Frequency pair.
            migrationBuilder.CreateIndex(
                name: "IX_ReferenceRent_AircraftType_Frequency",
                table: "ReferenceRent",
                columns: new[] { "AircraftType", "Frequency" },
                unique: true);

            // A non-unique index, so several calendar rows may share a bar code.
            migrationBuilder.CreateIndex(
                name: "IX_ReferenceSwiftCalendar_BAR_CODE_NO",
                table: "ReferenceSwiftCalendar",
                column: "BAR_CODE_NO");

            // A non-unique index on the event name for lookups by event.
            migrationBuilder.CreateIndex(
                name: "IX_ReferenceSwiftCalendar_CHK_EVENT_NAME",
                table: "ReferenceSwiftCalendar",
                column: "CHK_EVENT_NAME");

            // Indexing the audit CreatedTimestamp supports range queries on when rows were loaded.
            migrationBuilder.CreateIndex(
                name: "IX_ReferenceSwiftCalendar_CreatedTimestamp",
                table: "ReferenceSwiftCalendar",
                column: "CreatedTimestamp");

            // This unique index has no filter, and SQL Server treats NULLs as equal within a
            // unique index. Two rows with the same ProcessCode and Fleet, both with NULL
            // AirportGroup and NULL flag, therefore collide. The key is 20+20+20+5 = 65
            // characters, or 130 bytes.
            migrationBuilder.CreateIndex(
                name: "IX_ReferenceSwiftLaborCost_ProcessCode_AirportGroup_Fleet_NonShopWorthyEstimationFlag",
                table: "ReferenceSwiftLaborCost",
                columns: new[] { "ProcessCode", "AirportGroup", "Fleet", "NonShopWorthyEstimationFlag" },
                unique: true);

            // The index name is used exactly as written, tilde included, so any later operation on
            // this index must use the same string. As with the labour index, a NULL flag counts as
            // a value for uniqueness, so only one NULL-flag row is allowed per barcode, material
            // and sub-material.
            migrationBuilder.CreateIndex(
                name: "IX_ReferenceSwiftMaterialCost_BarcodeNumber_Material_SubMater~",
                table: "ReferenceSwiftMaterialCost",
                columns: new[] { "BarcodeNumber", "Material", "SubMaterial", "NonShopWorthyEstimationFlag" },
                unique: true);

            // Currency alone identifies a labour-rate row, so there is one row per currency.
            migrationBuilder.CreateIndex(
                name: "IX_ReferenceTransLaborCost_Currency",
                table: "ReferenceTransLaborCost",
                column: "Currency",
                unique: true);

            // One material-cost row per Fleet and Country, the same rule as ReferenceProcessCost.
            migrationBuilder.CreateIndex(
                name: "IX_ReferenceTransMaterialCost_Fleet_Country",
                table: "ReferenceTransMaterialCost",
                columns: new[] { "Fleet", "Country" },
                unique: true);

            // Each scheduler ID may occur only once, so each ID has exactly one LastRun value.
            migrationBuilder.CreateIndex(
                name: "IX_SchedulerSettings_ID",
                table: "SchedulerSettings",
                column: "ID",
                unique: true);

            // No two profiles may share an Email. The comparison follows the database collation,
            // so under a case-insensitive collation addresses that differ only in case also
            // collide.
            migrationBuilder.CreateIndex(
                name: "IX_UserProfiles_Email",
                table: "UserProfiles",
                column: "Email",
                unique: true);

            // A unique index on UserID, created in addition to the AK_UserProfiles_UserID
            // constraint on the same column.
            migrationBuilder.CreateIndex(
                name: "IX_UserProfiles_UserID",
                table: "UserProfiles",
                column: "UserID",
                unique: true);

            // A non-unique Role index for finding all users that hold a given role.
            migrationBuilder.CreateIndex(
                name: "IX_UserRoles_Role",
                table: "UserRoles",
                column: "Role");

            // Indexes the foreign key column, so cascade deletes from UserProfiles and joins by
            // user can find role rows without a scan.
            migrationBuilder.CreateIndex(
                name: "IX_UserRoles_UserID",
                table: "UserRoles",
                column: "UserID");

            // A user cannot hold the same role twice; inserting "Admin" a second time for one
            // UserID fails.
            migrationBuilder.CreateIndex(
                name: "IX_UserRoles_UserID_Role",
                table: "UserRoles",
                columns: new[] { "UserID", "Role" },
                unique: true);
        }

        /// <summary>
        /// Downgrades the model.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down drops each table created in Up. Dropping a table also removes its indexes and
            // constraints, so no DropIndex calls are needed.
            migrationBuilder.DropTable(
                name: "Configurations");

            migrationBuilder.DropTable(
                name: "LoadStatus");

            migrationBuilder.DropTable(
                name: "LogRecords");

            migrationBuilder.DropTable(
                name: "PlanStatus");

            migrationBuilder.DropTable(
                name: "ReferenceAirPortToCityMap");

            migrationBuilder.DropTable(
                name: "ReferenceFuses");

            migrationBuilder.DropTable(
                name: "ReferenceGhaInProgressLogs");

            migrationBuilder.DropTable(
                name: "ReferenceIscPortMap");

            migrationBuilder.DropTable(
                name: "ReferenceMaterialPrice");

            migrationBuilder.DropTable(
                name: "ReferenceProcessCost");

            migrationBuilder.DropTable(
                name: "ReferenceRent");

            // Dropping ReferenceSwiftCalendar also removes its three non-unique indexes.
            migrationBuilder.DropTable(
                name: "ReferenceSwiftCalendar");

            migrationBuilder.DropTable(
                name: "ReferenceSwiftLaborCost");

            migrationBuilder.DropTable(
                name: "ReferenceSwiftMaterialCost");

            migrationBuilder.DropTable(
                name: "ReferenceTAT");

            migrationBuilder.DropTable(
                name: "ReferenceTransLaborCost");

            migrationBuilder.DropTable(
                name: "ReferenceTransMaterialCost");

            // SchedulerSettings and the Configurations table dropped first have no foreign keys,
            // so their position in this sequence does not matter.
            migrationBuilder.DropTable(
                name: "SchedulerSettings");

            // UserRoles must be dropped before UserProfiles, because its foreign key references
            // UserProfiles.UserID and SQL Server refuses to drop a table that is still referenced.
            migrationBuilder.DropTable(
                name: "UserRoles");

            // UserProfiles goes last, once no foreign key points at its alternate key, leaving
            // none of this migration's twenty tables behind.
            migrationBuilder.DropTable(
                name: "UserProfiles");
        }
    }
}
