using System;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer.Migrations
{
    [DbContext(typeof(SqlServerDbContext))]
    [Migration("20200811175024_Upgrade107")]
    public partial class Upgrade107 : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "BudgetLinesDetails",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    MonthValue = table.Column<decimal>(nullable: true),
                    BudgetLineReferenceValue = table.Column<decimal>(nullable: true),
                    LastModifiedBy_Id = table.Column<Guid>(nullable: true),
                    MonthDate = table.Column<DateTime>(nullable: true),
                    Version = table.Column<DateTime>(rowVersion: true, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_BudgetLinesDetails", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "BudgetLinesNetPrice",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    MonthValueNetPrice = table.Column<decimal>(nullable: true),
                    BudgetLineReferenceValueNetPrice = table.Column<decimal>(nullable: true),
                    LastModifiedBy_Id = table.Column<Guid>(nullable: true),
                    Version = table.Column<DateTime>(rowVersion: true, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_BudgetLinesNetPrice", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "ChannelCompanyMaterialPrice",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    MaterialListPrice = table.Column<decimal>(nullable: true),
                    ChannelCompanyMaterialPriceMissingChannel = table.Column<decimal>(nullable: true),
                    MaterialSPN = table.Column<decimal>(nullable: true),
                    ChannelCompanyMaterialPriceMissingCompany = table.Column<decimal>(nullable: true),
                    LastModifiedBy_Id = table.Column<Guid>(nullable: true),
                    MaterialUnreliableScore = table.Column<decimal>(nullable: true),
                    Version = table.Column<DateTime>(rowVersion: true, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ChannelCompanyMaterialPrice", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "ChannelCompanyPerformance",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    ChannelCompanyPerformanceCompany = table.Column<Guid>(nullable: true),
                    ImpactValueMC = table.Column<decimal>(nullable: true),
                    ImpactValueActual = table.Column<decimal>(nullable: true),
                    ChannelCompanyPerformanceChannel = table.Column<Guid>(nullable: true),
                    SHAE = table.Column<decimal>(nullable: true),
                    LastModifiedBy_Id = table.Column<Guid>(nullable: true),
                    Version = table.Column<DateTime>(rowVersion: true, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ChannelCompanyPerformance", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "ChannelMaterialPrice",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    ListPrice = table.Column<decimal>(nullable: true),
                    MissingPriceAmount = table.Column<decimal>(nullable: true),
                    MaterialSPN = table.Column<decimal>(nullable: true),
                    MissingPriceChannel = table.Column<decimal>(nullable: true),
                    Validated = table.Column<bool>(nullable: true),
                    MaterialUnreliableScore = table.Column<decimal>(nullable: true),
                    LastModifiedBy_Id = table.Column<Guid>(nullable: true),
                    Version = table.Column<DateTime>(rowVersion: true, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ChannelMaterialPrice", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Deliveries",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    MaterialDeliveryRatio = table.Column<decimal>(nullable: false),
                    GlobalDeliveryRatio = table.Column<decimal>(nullable: false),
                    NumberOfReferences = table.Column<int>(nullable: true),
                    IdentifierRatio = table.Column<decimal>(nullable: true),
                    ClusterRatio = table.Column<decimal>(nullable: true),
                    ConsumptionCommitted = table.Column<bool>(nullable: true),
                    ConsumptionOptional = table.Column<bool>(nullable: true),
                    Quarter = table.Column<string>(nullable: true),
                    ClusterDeliveryRatio = table.Column<decimal>(nullable: false),
                    ChannelCompanyDeliveryRatio = table.Column<decimal>(nullable: false),
                    IdentifierDeliveryRatio = table.Column<decimal>(nullable: false),
                    LastModifiedBy_Id = table.Column<Guid>(nullable: true),
                    Version = table.Column<DateTime>(rowVersion: true, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Deliveries", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "MaterialPrices",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    ListPrice = table.Column<decimal>(nullable: true),
                    MissingPriceChannelCompany = table.Column<decimal>(nullable: true),
                    CurrencySubDivision = table.Column<int>(nullable: true),
                    MaterialSPN = table.Column<decimal>(nullable: true),
                    OriginalPriceAmount = table.Column<decimal>(nullable: true),
                    Validated = table.Column<bool>(nullable: true),
                    MaterialUnreliableScore = table.Column<decimal>(nullable: true),
                    LastModifiedBy_Id = table.Column<Guid>(nullable: true),
                    Version = table.Column<DateTime>(rowVersion: true, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MaterialPrices", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Performances",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    ImpactValueMC = table.Column<decimal>(nullable: true),
                    ImpactValueActual = table.Column<decimal>(nullable: true),
                    ActualsStringId = table.Column<string>(nullable: true),
                    SHAE = table.Column<decimal>(nullable: true),
                    LastModifiedBy_Id = table.Column<Guid>(nullable: true),
                    Version = table.Column<DateTime>(rowVersion: true, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Performances", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "ProductBudgetLines",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    PassthroughReference = table.Column<decimal>(nullable: true),
                    MaterialDeliveryCode = table.Column<string>(nullable: true),
                    PassthroughTransactional = table.Column<decimal>(nullable: true),
                    MaterialIdentifierCode = table.Column<string>(nullable: true),
                    IdentifierRatio = table.Column<decimal>(nullable: true),
                    BuyerCompany = table.Column<string>(nullable: true),
                    ProductBudgetLinePriceChannel = table.Column<Guid>(nullable: true),
                    PriceProtectionAmount = table.Column<decimal>(nullable: true),
                    MaterialDescription = table.Column<string>(nullable: true),
                    Partner = table.Column<string>(nullable: true),
                    ProductBudgetLinePriceCompany = table.Column<Guid>(nullable: true),
                    MaterialPriceProtected = table.Column<bool>(nullable: false),
                    MaterialIntersegmentCode = table.Column<string>(nullable: true),
                    IdentifierApplied = table.Column<bool>(nullable: false),
                    BuyerCompanyType = table.Column<string>(nullable: true),
                    MaterialIdentifierApplied = table.Column<bool>(nullable: false),
                    LastModifiedBy_Id = table.Column<Guid>(nullable: true),
                    Channel = table.Column<string>(nullable: true),
                    BudgetLineFormalReference = table.Column<string>(nullable: true),
                    BudgetLineFormalName = table.Column<string>(nullable: true),
                    BudgetLineClusterName = table.Column<string>(nullable: true),
                    BudgetLineFormalCRPName = table.Column<string>(nullable: true),
                    ArrearsValue = table.Column<decimal>(nullable: true),
                    AggregatingMaterialIdentifierCode = table.Column<string>(nullable: true),
                    EstimatedEntryValue = table.Column<decimal>(nullable: true),
                    Brand = table.Column<string>(nullable: true),
                    MaterialDeliveryApplied = table.Column<bool>(nullable: false),
                    BuyerCompanyCode = table.Column<string>(nullable: true),
                    PassthroughBalance = table.Column<decimal>(nullable: true),
                    IdentifierAppliedCRP = table.Column<bool>(nullable: false),
                    BuyerChannel = table.Column<string>(nullable: true),
                    ArrearsIdentifierApplied = table.Column<string>(nullable: true),
                    EndOfQuarterAllocation = table.Column<decimal>(nullable: true),
                    EntryTransfer = table.Column<decimal>(nullable: true),
                    PriceProtectionIdentifierApplied = table.Column<string>(nullable: true),
                    EstimatedTOP = table.Column<DateTime>(nullable: true),
                    ProductCategorySIMBU = table.Column<string>(nullable: true),
                    ProductSMI4 = table.Column<string>(nullable: true),
                    BusinessStreamCode = table.Column<string>(nullable: true),
                    ProductCategory = table.Column<string>(nullable: true),
                    ProductCategoryCode = table.Column<string>(nullable: true),
                    ExtensionPeriodType = table.Column<string>(nullable: true),
                    ProductCategorySIMBUCode = table.Column<string>(nullable: true),
                    ProductBudgetLineSpecification1 = table.Column<Guid>(nullable: true),
                    BuyerCompanyTypeCode = table.Column<string>(nullable: true),
                    ProductBudgetLineSpecification2 = table.Column<Guid>(nullable: true),
                    Proportionality = table.Column<string>(nullable: true),
                    Growth = table.Column<decimal>(nullable: true),
                    ProductBudgetLineSpecification3 = table.Column<Guid>(nullable: true),
                    ProductType = table.Column<string>(nullable: true),
                    ProductSMI23 = table.Column<string>(nullable: true),
                    TotalQuarterAllocation = table.Column<decimal>(nullable: true),
                    ProductClassification = table.Column<string>(nullable: true),
                    ProductSMI21 = table.Column<string>(nullable: true),
                    ProductSMI22 = table.Column<string>(nullable: true),
                    BuyerChannelCode = table.Column<string>(nullable: true),
                    BusinessStream = table.Column<string>(nullable: true),
                    BudgetLineGrowthType = table.Column<string>(nullable: true),
                    Version = table.Column<DateTime>(rowVersion: true, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProductBudgetLines", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "ProductBudgetLinesPrice",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    MaterialListPriceChannelCompanyCurrent = table.Column<decimal>(nullable: true),
                    ProductBudgetLinesPricePrice = table.Column<Guid>(nullable: true),
                    MaterialListPriceChannelCurrent = table.Column<decimal>(nullable: true),
                    MaterialListPriceChannelNew = table.Column<decimal>(nullable: true),
                    MaterialListPriceChannelCompanyNew = table.Column<decimal>(nullable: true),
                    LastModifiedBy_Id = table.Column<Guid>(nullable: true),
                    Version = table.Column<DateTime>(rowVersion: true, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProductBudgetLinesPrice", x => x.Id);
                });

            migrationBuilder.AlterColumn<string>(
                name: "ExtensionPeriodType",
                table: "EstimatorWorkFile",
                type: "nvarchar(max)",
                nullable: true,
                oldClrType: typeof(int),
                oldType: "int",
                oldNullable: true);

            migrationBuilder.CreateTable(
                name: "Price",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    PriceValue = table.Column<decimal>(nullable: true),
                    PriceRange = table.Column<string>(nullable: true),
                    DCL = table.Column<decimal>(nullable: true),
                    DCLNP = table.Column<int>(nullable: true),
                    PriceIdentifier = table.Column<string>(nullable: true),
                    LastModifiedBy_Id = table.Column<Guid>(nullable: true),
                    Version = table.Column<DateTime>(rowVersion: true, nullable: false),
                    BudgetLinesEntityId = table.Column<Guid>(nullable: true),
                    ChannelCompanyMaterialPricingId = table.Column<Guid>(nullable: true),
                    MaterialChannelEntityId = table.Column<Guid>(nullable: true),
                    MaterialPriceId = table.Column<Guid>(nullable: true),
                    ProductBudgetLinesPriceId = table.Column<Guid>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Price", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Price_BudgetLinesNetPrice_BudgetLinesEntityId",
                        column: x => x.BudgetLinesEntityId,
                        principalTable: "BudgetLinesNetPrice",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_Price_ChannelCompanyMaterialPrice_ChannelCompanyMaterialPricingId",
                        column: x => x.ChannelCompanyMaterialPricingId,
                        principalTable: "ChannelCompanyMaterialPrice",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_Price_ChannelMaterialPrice_MaterialChannelEntityId",
                        column: x => x.MaterialChannelEntityId,
                        principalTable: "ChannelMaterialPrice",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_Price_MaterialPrices_MaterialPriceId",
                        column: x => x.MaterialPriceId,
                        principalTable: "MaterialPrices",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_Price_ProductBudgetLinesPrice_ProductBudgetLinesPriceId",
                        column: x => x.ProductBudgetLinesPriceId,
                        principalTable: "ProductBudgetLinesPrice",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            migrationBuilder.CreateIndex(
                name: "IX_Price_BudgetLinesEntityId",
                table: "Price",
                column: "BudgetLinesEntityId");

            migrationBuilder.CreateIndex(
                name: "IX_Price_ChannelCompanyMaterialPricingId",
                table: "Price",
                column: "ChannelCompanyMaterialPricingId");

            migrationBuilder.CreateIndex(
                name: "IX_Price_MaterialChannelEntityId",
                table: "Price",
                column: "MaterialChannelEntityId");

            migrationBuilder.CreateIndex(
                name: "IX_Price_MaterialPriceId",
                table: "Price",
                column: "MaterialPriceId");

            migrationBuilder.CreateIndex(
                name: "IX_Price_ProductBudgetLinesPriceId",
                table: "Price",
                column: "ProductBudgetLinesPriceId");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "BudgetLinesDetails");

            migrationBuilder.DropTable(
                name: "ChannelCompanyPerformance");

            migrationBuilder.DropTable(
                name: "Deliveries");

            migrationBuilder.DropTable(
                name: "Performances");

            migrationBuilder.DropTable(
                name: "Price");

            migrationBuilder.DropTable(
                name: "ProductBudgetLines");

            migrationBuilder.DropTable(
                name: "BudgetLinesNetPrice");

            migrationBuilder.DropTable(
                name: "ChannelCompanyMaterialPrice");

            migrationBuilder.DropTable(
                name: "ChannelMaterialPrice");

            migrationBuilder.DropTable(
                name: "MaterialPrices");

            migrationBuilder.DropTable(
                name: "ProductBudgetLinesPrice");

            migrationBuilder.AlterColumn<int>(
                name: "ExtensionPeriodType",
                table: "EstimatorWorkFile",
                type: "int",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "nvarchar(max)",
                oldNullable: true);
        }

        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "3.1.5")
                .HasAnnotation("Relational:MaxIdentifierLength", 128)
                .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

            modelBuilder.Entity("VALNOTEC.BELROTIX.Estimator.Persistence.EF.Estimator.EstimatorCalculationProviderParameters+BudgetLinesDetails", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier");

                    b.Property<decimal?>("BudgetLineReferenceValue")
                        .HasColumnType("decimal(18,2)");

                    b.Property<Guid?>("LastModifiedBy_Id")
                        .HasColumnType("uniqueidentifier");

                    b.Property<decimal?>("MonthValue")
                        .HasColumnType("decimal(18,2)");

                    b.Property<DateTime?>("MonthDate")
                        .HasColumnType("datetime2");

                    b.Property<DateTime>("Version")
                        .IsRowVersion()
                        .HasColumnType("rowversion");

                    b.HasKey("Id");

                    b.ToTable("BudgetLinesDetails");
                });

            modelBuilder.Entity("VALNOTEC.BELROTIX.Estimator.Persistence.EF.Estimator.EstimatorCalculationProviderParameters+BudgetLinesNetPrice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier");

                    b.Property<decimal?>("BudgetLineReferenceValueNetPrice")
                        .HasColumnType("decimal(18,2)");

                    b.Property<Guid?>("LastModifiedBy_Id")
                        .HasColumnType("uniqueidentifier");

                    b.Property<decimal?>("MonthValueNetPrice")
                        .HasColumnType("decimal(18,2)");

                    b.Property<DateTime>("Version")
                        .IsRowVersion()
                        .HasColumnType("rowversion");

                    b.HasKey("Id");

                    b.ToTable("BudgetLinesNetPrice");
                });

            modelBuilder.Entity("VALNOTEC.BELROTIX.Estimator.Persistence.EF.Estimator.EstimatorCalculationProviderParameters+ChannelCompanyMaterialPrice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier");

                    b.Property<decimal?>("ChannelCompanyMaterialPriceMissingChannel")
                        .HasColumnType("decimal(18,2)");

                    b.Property<decimal?>("ChannelCompanyMaterialPriceMissingCompany")
                        .HasColumnType("decimal(18,2)");

                    b.Property<Guid?>("LastModifiedBy_Id")
                        .HasColumnType("uniqueidentifier");

                    b.Property<decimal?>("MaterialListPrice")
                        .HasColumnType("decimal(18,2)");

                    b.Property<decimal?>("MaterialSPN")
                        .HasColumnType("decimal(18,2)");

                    b.Property<decimal?>("MaterialUnreliableScore")
                        .HasColumnType("decimal(18,2)");

                    b.Property<DateTime>("Version")
                        .IsRowVersion()
                        .HasColumnType("rowversion");

                    b.HasKey("Id");

                    b.ToTable("ChannelCompanyMaterialPrice");
                });

            modelBuilder.Entity("VALNOTEC.BELROTIX.Estimator.Persistence.EF.Estimator.EstimatorCalculationProviderParameters+ChannelCompanyPerformance", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier");

                    b.Property<Guid?>("ChannelCompanyPerformanceChannel")
                        .HasColumnType("uniqueidentifier");

                    b.Property<Guid?>("ChannelCompanyPerformanceCompany")
                        .HasColumnType("uniqueidentifier");

                    b.Property<decimal?>("ImpactValueActual")
                        .HasColumnType("decimal(18,2)");

                    b.Property<decimal?>("ImpactValueMC")
                        .HasColumnType("decimal(18,2)");

                    b.Property<Guid?>("LastModifiedBy_Id")
                        .HasColumnType("uniqueidentifier");

                    b.Property<decimal?>("SHAE")
                        .HasColumnType("decimal(18,2)");

                    b.Property<DateTime>("Version")
                        .IsRowVersion()
                        .HasColumnType("rowversion");

                    b.HasKey("Id");

                    b.ToTable("ChannelCompanyPerformance");
                });

            modelBuilder.Entity("VALNOTEC.BELROTIX.Estimator.Persistence.EF.Estimator.EstimatorCalculationProviderParameters+ChannelMaterialPrice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier");

                    b.Property<Guid?>("LastModifiedBy_Id")
                        .HasColumnType("uniqueidentifier");

                    b.Property<decimal?>("ListPrice")
                        .HasColumnType("decimal(18,2)");

                    b.Property<decimal?>("MaterialSPN")
                        .HasColumnType("decimal(18,2)");

                    b.Property<decimal?>("MaterialUnreliableScore")
                        .HasColumnType("decimal(18,2)");

                    b.Property<decimal?>("MissingPriceAmount")
                        .HasColumnType("decimal(18,2)");

                    b.Property<decimal?>("MissingPriceChannel")
                        .HasColumnType("decimal(18,2)");

                    b.Property<bool?>("Validated")
                        .HasColumnType("bit");

                    b.Property<DateTime>("Version")
                        .IsRowVersion()
                        .HasColumnType("rowversion");

                    b.HasKey("Id");

                    b.ToTable("ChannelMaterialPrice");
                });

            modelBuilder.Entity("VALNOTEC.BELROTIX.Estimator.Persistence.EF.Estimator.EstimatorCalculationProviderParameters+Deliveries", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier");

                    b.Property<decimal>("ChannelCompanyDeliveryRatio")
                        .HasColumnType("decimal(18,2)");

                    b.Property<decimal?>("ClusterRatio")
                        .HasColumnType("decimal(18,2)");

                    b.Property<bool?>("ConsumptionCommitted")
                        .HasColumnType("bit");

                    b.Property<bool?>("ConsumptionOptional")
                        .HasColumnType("bit");

                    b.Property<decimal>("GlobalDeliveryRatio")
                        .HasColumnType("decimal(18,2)");

                    b.Property<decimal?>("IdentifierRatio")
                        .HasColumnType("decimal(18,2)");

                    b.Property<Guid?>("LastModifiedBy_Id")
                        .HasColumnType("uniqueidentifier");

                    b.Property<decimal>("MaterialDeliveryRatio")
                        .HasColumnType("decimal(18,2)");

                    b.Property<int?>("NumberOfReferences")
                        .HasColumnType("int");

                    b.Property<decimal>("ClusterDeliveryRatio")
                        .HasColumnType("decimal(18,2)");

                    b.Property<decimal>("IdentifierDeliveryRatio")
                        .HasColumnType("decimal(18,2)");

                    b.Property<string>("Quarter")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("Version")
                        .IsRowVersion()
                        .HasColumnType("rowversion");

                    b.HasKey("Id");

                    b.ToTable("Deliveries");
                });

            modelBuilder.Entity("VALNOTEC.BELROTIX.Estimator.Persistence.EF.Estimator.EstimatorCalculationProviderParameters+MaterialPrices", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier");

                    b.Property<int?>("CurrencySubDivision")
                        .HasColumnType("int");

                    b.Property<decimal?>("ListPrice")
                        .HasColumnType("decimal(18,2)");

                    b.Property<decimal?>("MaterialSPN")
                        .HasColumnType("decimal(18,2)");

                    b.Property<decimal?>("MaterialUnreliableScore")
                        .HasColumnType("decimal(18,2)");

                    b.Property<decimal?>("MissingPriceChannelCompany")
                        .HasColumnType("decimal(18,2)");

                    b.Property<Guid?>("LastModifiedBy_Id")
                        .HasColumnType("uniqueidentifier");

                    b.Property<decimal?>("OriginalPriceAmount")
                        .HasColumnType("decimal(18,2)");

                    b.Property<bool?>("Validated")
                        .HasColumnType("bit");

                    b.Property<DateTime>("Version")
                        .IsRowVersion()
                        .HasColumnType("rowversion");

                    b.HasKey("Id");

                    b.ToTable("MaterialPrices");
                });

            modelBuilder.Entity("VALNOTEC.BELROTIX.Estimator.Persistence.EF.Estimator.EstimatorCalculationProviderParameters+Performances", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier");

                    b.Property<string>("ActualsStringId")
                        .HasColumnType("nvarchar(max)");

                    b.Property<decimal?>("ImpactValueActual")
                        .HasColumnType("decimal(18,2)");

                    b.Property<decimal?>("ImpactValueMC")
                        .HasColumnType("decimal(18,2)");

                    b.Property<Guid?>("LastModifiedBy_Id")
                        .HasColumnType("uniqueidentifier");

                    b.Property<decimal?>("SHAE")
                        .HasColumnType("decimal(18,2)");

                    b.Property<DateTime>("Version")
                        .IsRowVersion()
                        .HasColumnType("rowversion");

                    b.HasKey("Id");

                    b.ToTable("Performances");
                });

            modelBuilder.Entity("VALNOTEC.BELROTIX.Estimator.Persistence.EF.Estimator.EstimatorCalculationProviderParameters+ProductBudgetLines", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier");

                    b.Property<decimal?>("ArrearsValue")
                        .HasColumnType("decimal(18,2)");

                    b.Property<string>("AggregatingMaterialIdentifierCode")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ArrearsIdentifierApplied")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Brand")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("BudgetLineClusterName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("BudgetLineFormalCRPName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("BudgetLineFormalName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("BudgetLineFormalReference")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("BudgetLineGrowthType")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("BuyerChannel")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("BuyerChannelCode")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("BuyerCompany")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("BuyerCompanyCode")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("BuyerCompanyType")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("BuyerCompanyTypeCode")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("BusinessStream")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("BusinessStreamCode")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Channel")
                        .HasColumnType("nvarchar(max)");

                    b.Property<decimal?>("EndOfQuarterAllocation")
                        .HasColumnType("decimal(18,2)");

                    b.Property<decimal?>("EntryTransfer")
                        .HasColumnType("decimal(18,2)");

                    b.Property<decimal?>("EstimatedEntryValue")
                        .HasColumnType("decimal(18,2)");

                    b.Property<DateTime?>("EstimatedTOP")
                        .HasColumnType("datetime2");

                    b.Property<string>("ExtensionPeriodType")
                        .HasColumnType("nvarchar(max)");

                    b.Property<decimal?>("Growth")
                        .HasColumnType("decimal(18,2)");

                    b.Property<bool>("IdentifierApplied")
                        .HasColumnType("bit");

                    b.Property<decimal?>("IdentifierRatio")
                        .HasColumnType("decimal(18,2)");

                    b.Property<bool>("IdentifierAppliedCRP")
                        .HasColumnType("bit");

                    b.Property<Guid?>("LastModifiedBy_Id")
                        .HasColumnType("uniqueidentifier");

                    b.Property<bool>("MaterialDeliveryApplied")
                        .HasColumnType("bit");

                    b.Property<string>("MaterialDeliveryCode")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("MaterialDescription")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("MaterialIdentifierCode")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("MaterialIdentifierApplied")
                        .HasColumnType("bit");

                    b.Property<string>("MaterialIntersegmentCode")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("PriceProtectionIdentifierApplied")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Partner")
                        .HasColumnType("nvarchar(max)");

                    b.Property<decimal?>("PassthroughBalance")
                        .HasColumnType("decimal(18,2)");

                    b.Property<decimal?>("PassthroughReference")
                        .HasColumnType("decimal(18,2)");

                    b.Property<decimal?>("PassthroughTransactional")
                        .HasColumnType("decimal(18,2)");

                    b.Property<string>("Proportionality")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ProductCategory")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ProductCategoryCode")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ProductCategorySIMBU")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ProductCategorySIMBUCode")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ProductClassification")
                        .HasColumnType("nvarchar(max)");

                    b.Property<Guid?>("ProductBudgetLineSpecification1")
                        .HasColumnType("uniqueidentifier");

                    b.Property<Guid?>("ProductBudgetLineSpecification2")
                        .HasColumnType("uniqueidentifier");

                    b.Property<Guid?>("ProductBudgetLineSpecification3")
                        .HasColumnType("uniqueidentifier");

                    b.Property<string>("ProductSMI21")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ProductSMI22")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ProductSMI23")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ProductSMI4")
                        .HasColumnType("nvarchar(max)");

                    b.Property<Guid?>("ProductBudgetLinePriceChannel")
                        .HasColumnType("uniqueidentifier");

                    b.Property<Guid?>("ProductBudgetLinePriceCompany")
                        .HasColumnType("uniqueidentifier");

                    b.Property<string>("ProductType")
                        .HasColumnType("nvarchar(max)");

                    b.Property<decimal?>("PriceProtectionAmount")
                        .HasColumnType("decimal(18,2)");

                    b.Property<bool>("MaterialPriceProtected")
                        .HasColumnType("bit");

                    b.Property<decimal?>("TotalQuarterAllocation")
                        .HasColumnType("decimal(18,2)");

                    b.Property<DateTime>("Version")
                        .IsRowVersion()
                        .HasColumnType("rowversion");

                    b.HasKey("Id");

                    b.ToTable("ProductBudgetLines");
                });

            modelBuilder.Entity("VALNOTEC.BELROTIX.Estimator.Persistence.EF.Estimator.EstimatorCalculationProviderParameters+ProductBudgetLinesPrice", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier");

                    b.Property<Guid?>("LastModifiedBy_Id")
                        .HasColumnType("uniqueidentifier");

                    b.Property<decimal?>("MaterialListPriceChannelCompanyCurrent")
                        .HasColumnType("decimal(18,2)");

                    b.Property<decimal?>("MaterialListPriceChannelCompanyNew")
                        .HasColumnType("decimal(18,2)");

                    b.Property<decimal?>("MaterialListPriceChannelCurrent")
                        .HasColumnType("decimal(18,2)");

                    b.Property<decimal?>("MaterialListPriceChannelNew")
                        .HasColumnType("decimal(18,2)");

                    b.Property<Guid?>("ProductBudgetLinesPricePrice")
                        .HasColumnType("uniqueidentifier");

                    b.Property<DateTime>("Version")
                        .IsRowVersion()
                        .HasColumnType("rowversion");

                    b.HasKey("Id");

                    b.ToTable("ProductBudgetLinesPrice");
                });

            modelBuilder.Entity("VALNOTEC.BELROTIX.Estimator.Persistence.EF.Estimator.Price", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier");

                    b.Property<Guid?>("BudgetLinesEntityId")
                        .HasColumnType("uniqueidentifier");

                    b.Property<Guid?>("ChannelCompanyMaterialPricingId")
                        .HasColumnType("uniqueidentifier");

                    b.Property<decimal?>("DCL")
                        .HasColumnType("decimal(18,2)");

                    b.Property<int?>("DCLNP")
                        .HasColumnType("int");

                    b.Property<Guid?>("LastModifiedBy_Id")
                        .HasColumnType("uniqueidentifier");

                    b.Property<Guid?>("MaterialChannelEntityId")
                        .HasColumnType("uniqueidentifier");

                    b.Property<Guid?>("MaterialPriceId")
                        .HasColumnType("uniqueidentifier");

                    b.Property<string>("PriceIdentifier")
                        .HasColumnType("nvarchar(max)");

                    b.Property<decimal?>("PriceValue")
                        .HasColumnType("decimal(18,2)");

                    b.Property<string>("PriceRange")
                        .HasColumnType("nvarchar(max)");

                    b.Property<Guid?>("ProductBudgetLinesPriceId")
                        .HasColumnType("uniqueidentifier");

                    b.Property<DateTime>("Version")
                        .IsRowVersion()
                        .HasColumnType("rowversion");

                    b.HasKey("Id");

                    b.HasIndex("BudgetLinesEntityId");

                    b.HasIndex("ChannelCompanyMaterialPricingId");

                    b.HasIndex("MaterialChannelEntityId");

                    b.HasIndex("MaterialPriceId");

                    b.HasIndex("ProductBudgetLinesPriceId");

                    b.ToTable("Price");
                });

            modelBuilder.Entity("VALNOTEC.BELROTIX.Estimator.Persistence.EF.Estimator.Price", b =>
                {
                    b.HasOne("VALNOTEC.BELROTIX.Estimator.Persistence.EF.Estimator.EstimatorCalculationProviderParameters+BudgetLinesNetPrice", null)
                        .WithMany("BudgetLinesReferenceValue")
                        .HasForeignKey("BudgetLinesEntityId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("VALNOTEC.BELROTIX.Estimator.Persistence.EF.Estimator.EstimatorCalculationProviderParameters+ChannelCompanyMaterialPrice", null)
                        .WithMany("ChannelCompanyPrices")
                        .HasForeignKey("ChannelCompanyMaterialPricingId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("VALNOTEC.BELROTIX.Estimator.Persistence.EF.Estimator.EstimatorCalculationProviderParameters+ChannelMaterialPrice", null)
                        .WithMany("ChannelPrices")
                        .HasForeignKey("MaterialChannelEntityId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("VALNOTEC.BELROTIX.Estimator.Persistence.EF.Estimator.EstimatorCalculationProviderParameters+MaterialPrices", null)
                        .WithMany("SpnPrice")
                        .HasForeignKey("MaterialPriceId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("VALNOTEC.BELROTIX.Estimator.Persistence.EF.Estimator.EstimatorCalculationProviderParameters+ProductBudgetLinesPrice", null)
                        .WithMany("ProductBudgetLinesPriceChannel")
                        .HasForeignKey("ProductBudgetLinesPriceId")
                        .OnDelete(DeleteBehavior.Restrict);
                });
#pragma warning restore 612, 618
        }
    }
}
