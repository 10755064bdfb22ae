using VALNOTEC.ProPricer.Client.Model.Core.Features;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using static VALNOTEC.ProPricer.Data.DataModelSupport;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core.Security;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.ComponentModel;


namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
	/// Type of secured entity
	/// </summary>
	[EnumTextProvider(typeof(ProPricer.Model.Core.Security.SecurityDescription))]
    public enum SecurityTarget
    {
        /// <summary>
        /// undefined value. shouldn't appear at all
        /// </summary>
        [Feature(FeatureId.None)]
        Undefined = 0,

        #region Common Business Properties

        // common business properties
        // security categories: system

        /// <summary>
        /// company account
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.System, SecurityItemId.CompanyInformation, typeof(VALNOTEC.ProPricer.Model.CompanyInfo), PermissionSet.Component)]
        [Feature(FeatureId.CompanyInformation)]
        CompanyInformation = 1,

        /// <summary>
        /// general system settings... a singleton
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.System, SecurityItemId.SystemSettings, typeof(SystemSettings), PermissionSet.Component)]
        [Feature(FeatureId.SystemConfiguration)]
        SystemSettings = 2,

        /// <summary>
        /// proposal properties to be used by new proposals a singleton
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.System, SecurityItemId.ProposalDefaults, typeof(ProposalDefaults), PermissionSet.Component)]
        [Feature(FeatureId.ProposalDefaults)]
        ProposalDefaults = 3,

        /// <summary>
        /// report options ... a singleton
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.System, SecurityItemId.ReportDefaults, typeof(ReportDefaults), PermissionSet.Component)]
        [Feature(FeatureId.ReportDefaults)]
        ReportDefaults = 4,

        #endregion Common Business Properties

        #region Security Management

        // security categories: system

        /// <summary>
        /// a user
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.System, SecurityItemId.User, typeof(User), typeof(UserCollection))]
        [Feature(FeatureId.UserMaintenance)]
        User = 5,

        /// <summary>
        /// a user role
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.System, SecurityItemId.Role, typeof(Role), typeof(RoleCollection))]
        [Feature(FeatureId.UserRoles)]
        Role = 6,

        /// <summary>
        /// the rights of all roles, to control role access. Singleton.
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.System, SecurityItemId.RolePermissionInfo, typeof(RolePermissionInfo), PermissionSet.Component)]
        [Feature(FeatureId.UserRoles)]
        RolePermissionInfo = 7,

        /// <summary>
        /// default rights to proposals a role is allowed to lock
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.System, SecurityItemId.DefaultLockedProposalPermissionInfo, typeof(DefaultLockedProposalPermissionInfo), PermissionSet.BaseComponent)]
        [Feature(FeatureId.LockProposalRights)]
        DefaultLockedProposalPermissionInfo = 8,

        /// <summary>
        /// access tags defining exclusions
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.System, SecurityItemId.AccessTag, typeof(AccessTag), typeof(AccessTagCollection))]
        [Feature(FeatureId.AccessTags)]
        AccessTag = 9,

        /// <summary>
        /// possesion of tags by objects
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.System, SecurityItemId.ObjectAccessTags, PermissionSet.BaseComponent)]
        [Feature(FeatureId.AccessTags)]
        ObjectAccessTags = 10,

        /// <summary>
        /// access to cost and assignment algorithms
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.System, SecurityItemId.AlgorithmEditor, PermissionSet.Access)]
        [Feature(FeatureId.TableAlgorithms)]
        AlgorithmEditor = 11,

        /// <summary>
        /// Object access rights
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.System, SecurityItemId.Folder, typeof(Folder), PermissionSet.Access | PermissionSet.Edit | PermissionSet.Add | PermissionSet.Delete)]
        [Feature(FeatureId.All)]
        Folder = 12,

        /// <summary>
        /// This is the permission-info companion of Folder. It is restricted to
        /// PermissionSet.BaseComponent and, like Folder, is available under every licence
        /// (FeatureId.All).
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.System, SecurityItemId.FolderPermissionInfo, typeof(FolderPermissionInfo), PermissionSet.BaseComponent)]
        [Feature(FeatureId.All)]
        FolderPermissionInfo = 13,

        /// <summary>
        /// This is an archive job and its collection. Together with ArchiveJobLog, it shares the
        /// ArchiveJob feature.
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.System, SecurityItemId.ArchiveJob, typeof(ArchiveJob), typeof(ArchiveJobCollection))]
        [Feature(FeatureId.ArchiveJob)]
        ArchiveJob = 14,

        /// <summary>
        /// Unlike the other collection-backed targets, this one passes an explicit permission mask:
        /// Access, Delete and Print, with no Edit or Add. It also passes PermissionSet.Default as a
        /// further argument.
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.System, SecurityItemId.ArchiveJobLog, typeof(ArchiveJobLog), typeof(ArchiveJobLogCollection), PermissionSet.Access | PermissionSet.Delete | PermissionSet.Print, PermissionSet.Default)]
        [Feature(FeatureId.ArchiveJob)]
        ArchiveJobLog = 15,

        /// <summary>
        /// This is access-only: PermissionSet.Access with no entity type. It is licensed separately
        /// through the ChangeLog feature.
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.System, SecurityItemId.ChangeLog, PermissionSet.Access)]
        [Feature(FeatureId.ChangeLog)]
        ChangeLog = 16,

        /// <summary>
        /// This is a saved proposal selection and its collection. It falls in the system category
        /// and is available under every licence.
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.System, SecurityItemId.ProposalSelection, typeof(ProposalSelection), typeof(ProposalSelectionCollection))]
        [Feature(FeatureId.All)]
        ProposalSelection = 17,

        /// <summary>
        /// security for material cost rule set
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.System, SecurityItemId.MaterialCostRuleSet, typeof(MaterialCostRuleSet), typeof(MaterialCostRuleSetCollection))]
        [Feature(FeatureId.ProposalMaterialConsolidation)]
        MaterialCostRuleSet = 18,

        #endregion Security Management

        #region Library Management

        //*** category rates ***

        /// <summary>
        /// a rate algorithm
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.Algorithm, typeof(ProPricer.Model.Core.Security.AlgorithmSecurityInfo))]
        [Feature(FeatureId.TableAlgorithms)]
        Algorithm = 19,

        /// <summary>
        /// the current version of all algorithms
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.CurrentAlgorithm, PermissionSet.Access, LockedProposalRelevance = Core.Security.LockedProposalRelevance.NotRelevant)]
        [Feature(FeatureId.TableAlgorithms)]
        CurrentAlgorithm = 20,

        /// <summary>
        /// an asset table
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.AssetTable, typeof(ProPricer.Model.Core.Security.AssetTableSecurityInfo))]
        [Feature(FeatureId.TableAssetTables)]
        AssetTable = 21,

        /// <summary>
        /// an asset
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.AssetTableElement, typeof(ProPricer.Model.Core.Security.AssetTableElementSecurityInfo))]
        [Feature(FeatureId.TableAssetTables)]
        AssetTableElement = 22,

        /// <summary>
        /// a burden rate table
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.BurdenRateTable, typeof(ProPricer.Model.Core.Security.BurdenRateTableSecurityInfo))]
        [Feature(FeatureId.TableIndirectRates)]
        BurdenRateTable = 23,

        /// <summary>
        /// a burden rate
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.BurdenRateTableElement, typeof(ProPricer.Model.Core.Security.BurdenRateTableElementSecurityInfo))]
        [Feature(FeatureId.TableIndirectRates)]
        BurdenRateTableElement = 24,

        /// <summary>
        /// a direct rate table
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.DirectRateTable, typeof(ProPricer.Model.Core.Security.DirectRateTableSecurityInfo))]
        [Feature(FeatureId.TableDirectRates)]
        DirectRateTable = 25,

        /// <summary>
        /// the current version of the direct rate table
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.CurrentDirectRateTable, PermissionSet.Access, LockedProposalRelevance = Core.Security.LockedProposalRelevance.NotRelevant)]
        [Feature(FeatureId.TableDirectRates)]
        CurrentDirectRateTable = 26,

        /// <summary>
        /// a direct rate
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.DirectRateTableElement, typeof(ProPricer.Model.Core.Security.DirectRateTableElementSecurityInfo))]
        [Feature(FeatureId.TableDirectRates)]
        DirectRateTableElement = 27,

        /// <summary>
        /// a composite rate table
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.CompositeRateTable, typeof(ProPricer.Model.Core.Security.CompositeRateTableSecurityInfo))]
        [Feature(FeatureId.TableCompositeRates)]
        [CompositeRate()]
        CompositeRateTable = 28,

        /// <summary>
        /// a composite rate
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.CompositeRateTableElement, typeof(ProPricer.Model.Core.Security.CompositeRateTableElementSecurityInfo))]
        [Feature(FeatureId.TableCompositeRates)]
        [CompositeRate()]
        CompositeRateTableElement = 29,

        /// <summary>
        /// a T&amp;M rate table
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.TMRateTable, typeof(ProPricer.Model.Core.Security.TMRateTableSecurityInfo))]
        [Feature(FeatureId.TableTMRates)]
        [TMRate()]
        TMRateTable = 30,

        /// <summary>
        /// a T&amp;M rate 
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.TMRateTableElement, typeof(ProPricer.Model.Core.Security.TMRateTableElementSecurityInfo))]
        [Feature(FeatureId.TableTMRates)]
        [TMRate()]
        TMRateTableElement = 31,

        /// <summary>
        /// This is a rate band table. Like the other rate band targets, it carries the RateBand
        /// marker so it can be picked out together with them.
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.BandRateTable, typeof(ProPricer.Model.Core.Security.BandRateTableSecurityInfo))]
        [Feature(FeatureId.TableRateBands)]
        [RateBand()]
        BandRateTable = 32,

        /// <summary>
        /// This is an entry of a rate band table. It shares the TableRateBands feature and the
        /// RateBand marker with BandRateTable.
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.BandRateTableElement, typeof(ProPricer.Model.Core.Security.BandRateTableElementSecurityInfo))]
        [Feature(FeatureId.TableRateBands)]
        [RateBand()]
        BandRateTableElement = 33,

        /// <summary>
        /// a scheduled rate table
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.ScheduledRateTable, typeof(ProPricer.Model.Core.Security.ScheduledRateTableSecurityInfo))]
        [Feature(FeatureId.TableScheduledRates)]
        ScheduledRateTable = 34,

        /// <summary>
        /// the current version of the scheduled rate table
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.CurrentScheduledRateTable, PermissionSet.Access, LockedProposalRelevance = Core.Security.LockedProposalRelevance.NotRelevant)]
        [Feature(FeatureId.TableScheduledRates)]
        CurrentScheduledRateTable = 35,

        /// <summary>
        /// a scheduled rate
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.ScheduledRateTableElement, typeof(ProPricer.Model.Core.Security.ScheduledRateTableElementSecurityInfo))]
        [Feature(FeatureId.TableScheduledRates)]
        ScheduledRateTableElement = 36,

        /// <summary>
        /// a work schedule table
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.WorkScheduleTable, typeof(ProPricer.Model.Core.Security.WorkScheduleTableSecurityInfo))]
        [Feature(FeatureId.TableWorkScheduleTables)]
        [WorkSchedule()]
        WorkScheduleTable = 37,

        /// <summary>
        /// a work schedule
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.WorkScheduleTableElement, typeof(ProPricer.Model.Core.Security.WorkScheduleTableElementSecurityInfo))]
        [Feature(FeatureId.TableWorkScheduleTables)]
        [WorkSchedule()]
        WorkScheduleTableElement = 38,

        /// <summary>
        /// a factor rate table
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.FactorRateTable, typeof(ProPricer.Model.Core.Security.FactorRateTableSecurityInfo))]
        [Feature(FeatureId.TableCERFactors)]
        FactorRateTable = 39,

        /// <summary>
        /// the current version of the factor rate table
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.CurrentFactorRateTable, PermissionSet.Access, LockedProposalRelevance = Core.Security.LockedProposalRelevance.NotRelevant)]
        [Feature(FeatureId.TableCERFactors)]
        CurrentFactorRateTable = 40,

        /// <summary>
        /// a factor rate
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.FactorRateTableElement, typeof(ProPricer.Model.Core.Security.FactorRateTableElementSecurityInfo))]
        [Feature(FeatureId.TableCERFactors)]
        FactorRateTableElement = 41,

        /// <summary>
        /// a title table
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.TitleTable, typeof(ProPricer.Model.Core.Security.TitleTableSecurityInfo))]
        [Feature(FeatureId.TableTitleTables)]
        TitleTable = 42,

        /// <summary>
        /// a title
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.Title, typeof(ProPricer.Model.Core.Security.TitleSecurityInfo))]
        [Feature(FeatureId.All)]
        Title = 43,

        /// <summary>
        /// an exchange rate table
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.ExchangeRateTable, typeof(ProPricer.Model.Core.Security.ExchangeRateTableSecurityInfo))]
        [Feature(FeatureId.TableExchangeRates)]
        ExchangeRateTable = 44,

        /// <summary>
        /// the current version of the exchange rate table
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.CurrentExchangeRateTable, PermissionSet.Access, LockedProposalRelevance = Core.Security.LockedProposalRelevance.NotRelevant)]
        [Feature(FeatureId.TableExchangeRates)]
        CurrentExchangeRateTable = 45,

        /// <summary>
        /// an exchange rate
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.ExchangeRateTableElement, typeof(ProPricer.Model.Core.Security.ExchangeRateTableElementSecurityInfo))]
        [Feature(FeatureId.TableExchangeRates)]
        ExchangeRateTableElement = 46,

        /// <summary>
        /// a travel rate table
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.TravelRateTable, typeof(ProPricer.Model.Core.Security.TravelRateTableSecurityInfo))]
        [Feature(FeatureId.TableTravelRates)]
        TravelRateTable = 47,

        /// <summary>
        /// the current version of the travel rate table
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.CurrentTravelRateTable, PermissionSet.Access, LockedProposalRelevance = Core.Security.LockedProposalRelevance.NotRelevant)]
        [Feature(FeatureId.TableTravelRates)]
        CurrentTravelRateTable = 48,

        /// <summary>
        /// a travel rate
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.TravelRateTableElement, typeof(ProPricer.Model.Core.Security.TravelRateTableElementSecurityInfo))]
        [Feature(FeatureId.TableTravelRates)]
        TravelRateTableElement = 49,

        /// <summary>
        /// the function of applying a globally given rate adjustment
        /// to all burden rates
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.AdjustBurdenRate, PermissionSet.Access)]
        [Feature(FeatureId.AutoAdjustIndirectRates)]
        AdjustBurdenRate = 50,

        /// <summary>
        /// the function of applying a globally given rate escalation set
        /// to all direct labor resource rates
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.AdjustResourceRateEscalationSet, PermissionSet.Access)]
        [Feature(FeatureId.AutoAdjustEscalationSets)]
        AdjustResourceRateEscalationSet = 51,

        /// <summary>
        /// the function of applying a globally given rate escalation set
        /// to the rates of all rate bands
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.AdjustBandRateEscalationSet, PermissionSet.Access)]
        [Feature(FeatureId.AutoAdjustRateBandEscalations)]
        [RateBand()]
        AdjustBandRateEscalationSet = 52,

        /// <summary>
        /// This is the function of adjusting the rate card, so it is access-only. It carries the
        /// RateCard marker shared with LaborCategory and RateCardElement.
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.AdjustRateCard, PermissionSet.Access)]
        [Feature(FeatureId.AutoAdjustRateCard)]
        [RateCard()]
        AdjustRateCard = 53,

        /// <summary>
        /// a CER table
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.CerTable, typeof(ProPricer.Model.Core.Security.CerTableSecurityInfo))]
        [Feature(FeatureId.TableCERTables)]
        CerTable = 54,

        /// <summary>
        /// a CER with possibly associated resource rates
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.CerTableElement, typeof(ProPricer.Model.Core.Security.CerTableElementSecurityInfo))]
        [Feature(FeatureId.TableCERTables)]
        CerTableElement = 55,

        /// <summary>
        /// a resource set table
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.ResourceSetTable, typeof(ProPricer.Model.Core.Security.ResourceSetTableSecurityInfo))]
        [Feature(FeatureId.TableResourceSetTables)]
        ResourceSetTable = 56,

        /// <summary>
        /// a resouce set
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Rate, SecurityItemId.ResourceSetTableElement, typeof(ProPricer.Model.Core.Security.ResourceSetTableElementSecurityInfo))]
        [Feature(FeatureId.TableResourceSetTables)]
        ResourceSetTableElement = 57,

        #endregion Library Management

        #region Material Management

        /// <summary>
        /// a material product
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Material, SecurityItemId.Product, typeof(Product), typeof(ProductCollection))]
        [Feature(FeatureId.MaterialProductLibrary)]
        Product = 58,

        /// <summary>
        /// a material part
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Material, SecurityItemId.Part, typeof(Part), typeof(PartLibrary))]
        [Feature(FeatureId.MaterialPartLibrary)]
        Part = 59,

        /// <summary>
        /// a material assembly
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Material, SecurityItemId.Assembly, typeof(Assembly), typeof(AssemblyLibrary))]
        [Feature(FeatureId.MaterialAssemblyLibrary)]
        Assembly = 60,

        /// <summary>
        /// a vendor for material
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Material, SecurityItemId.Vendor, typeof(Vendor), typeof(VendorLibrary))]
        [Feature(FeatureId.MaterialVendorLibrary)]
        Vendor = 61,

        /// <summary>
        /// a material cost source of any kind
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Material, SecurityItemId.MaterialCostSource, typeof(ProPricer.Model.General.IMaterialCostSource), typeof(ProPricer.Model.General.IMaterialCostSourceCollection<ProPricer.Model.General.IMaterialCostSource>))]
        [Feature(FeatureId.MaterialCosts)]
        MaterialCostSource = 62,

        /// <summary>
        /// a material field definition
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Material, SecurityItemId.MaterialField, typeof(MaterialFieldDefinition), typeof(MaterialFieldDefinitionCollection))]
        [Feature(FeatureId.MaterialCustomMaterialFields)]
        MaterialField = 63,

        /// <summary>
        /// This is a custom vendor field definition and its collection. It is licensed by
        /// MaterialCustomVendorFields.
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Material, SecurityItemId.VendorField, typeof(VendorFieldDefinition), typeof(VendorFieldDefinitionCollection))]
        [Feature(FeatureId.MaterialCustomVendorFields)]
        VendorField = 64,

        /// <summary>
        /// This is a custom material cost source field definition and its collection. It is
        /// licensed by MaterialCustomCostFields.
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Material, SecurityItemId.MaterialCostSourceField, typeof(MaterialCostSourceFieldDefinition), typeof(MaterialCostSourceFieldDefinitionCollection))]
        [Feature(FeatureId.MaterialCustomCostFields)]
        MaterialCostSourceField = 65,

        /// <summary>
        /// a material selection set
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Material, SecurityItemId.MaterialSelection, typeof(MaterialSelection), typeof(MaterialSelectionCollection))]
        [Feature(FeatureId.MaterialSelection)]
        MaterialSelection = 66,

        /// <summary>
        /// This is a small business code and its library, within the material category.
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Material, SecurityItemId.SmallBusinessCode, typeof(SmallBusinessCode), typeof(SmallBusinessCodeLibrary))]
        [Feature(FeatureId.MaterialSmallBusinessCodes)]
        SmallBusinessCode = 67,

        /// <summary>
        /// an escalation rate table
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Material, SecurityItemId.EscalationRateTable, typeof(ProPricer.Model.Core.Security.EscalationRateTableSecurityInfo))]
        [Feature(FeatureId.MaterialEscalationTables)]
        EscalationRateTable = 68,

        /// <summary>
        /// an escalation point
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Material, SecurityItemId.EscalationRateTableElement, typeof(ProPricer.Model.Core.Security.EscalationRateTableElementSecurityInfo))]
        [Feature(FeatureId.MaterialEscalationTables)]
        EscalationRateTableElement = 69,

        #endregion Material Management

        #region Library Management

        /// <summary>
        /// an accounting calendar
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Library, SecurityItemId.AccountingCalendar, typeof(AccountingCalendar), typeof(AccountingCalendarLibrary))]
        [Feature(FeatureId.LibraryAccountingCalendars)]
        [AccountingCalendar()]
        AccountingCalendar = 70,

        /// <summary>
        /// This is a BOE text template and its library. It is licensed by LibraryBOEText, while the
        /// TaskBOE target uses ProposalBOEInput.
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Library, SecurityItemId.BOETextTemplate, typeof(BOETextTemplate), typeof(BOETextTemplateLibrary))]
        [Feature(FeatureId.LibraryBOEText)]
        BOETextTemplate = 71,

        /// <summary>
        /// This is a SOW text template and its library. It is licensed by LibrarySOWText, while the
        /// TaskSOW target uses ProposalSOWInput.
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Library, SecurityItemId.SOWTextTemplate, typeof(SOWTextTemplate), typeof(SOWTextTemplateLibrary))]
        [Feature(FeatureId.LibrarySOWText)]
        SOWTextTemplate = 72,

        /// <summary>
        /// a burden pool to be referenced by burden rates
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Library, SecurityItemId.BurdenPool, typeof(ProPricer.Model.Core.Security.BurdenPoolSecurityInfo))]
        [Feature(FeatureId.LibraryIndirectPools)]
        BurdenPool = 73,

        /// <summary>
        /// a generic project resource
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Library, SecurityItemId.Resource, typeof(ProPricer.Model.Core.Security.ResourceSecurityInfo))]
        [Feature(FeatureId.LibraryResources)]
        Resource = 74,

        /// <summary>
        /// a project resource class to be referenced by resources
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Library, SecurityItemId.ResourceClass, typeof(ProPricer.Model.Core.Security.ResourceClassSecurityInfo))]
        [Feature(FeatureId.LibraryResourceClasses)]
        ResourceClass = 75,

        /// <summary>
        /// a rate band
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Library, SecurityItemId.RateBand, typeof(ProPricer.Model.Core.Security.RateBandSecurityInfo))]
        [Feature(FeatureId.LibraryRateBands)]
        [RateBand()]
        RateBand = 76,

        /// <summary>
        /// a CER factor
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Library, SecurityItemId.Factor, typeof(ProPricer.Model.Core.Security.FactorSecurityInfo))]
        [Feature(FeatureId.LibraryCERFactors)]
        Factor = 77,

        /// <summary>
        /// a CER resource set
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Library, SecurityItemId.ResourceSet, typeof(ResourceSet), typeof(ResourceSetLibrary))]
        [Feature(FeatureId.LibraryResourceSets)]
        ResourceSet = 78,

        /// <summary>
        /// resource field per organization
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Library, SecurityItemId.ResourceField, typeof(ResourceFieldDefinition), typeof(ResourceFieldDefinitionCollection))]
        [Feature(FeatureId.LibraryResourceFields)]
        ResourceField = 79,

        /// <summary>
        /// CER resource group
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Library, SecurityItemId.ResourceGroup, typeof(ResourceGroup), typeof(ResourceGroupLibrary))]
        [Feature(FeatureId.LibraryCERs)]
        ResourceGroup = 80,

        /// <summary>
        /// This is a travel expense definition and its collection. It is licensed apart from Travel
        /// (LibraryTravelExpenses as opposed to LibraryTravel).
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Library, SecurityItemId.TravelExpense, typeof(TravelExpenseDefinition), typeof(TravelExpenseDefinitionCollection))]
        [Feature(FeatureId.LibraryTravelExpenses)]
        TravelExpense = 81,

        /// <summary>
        /// travel context
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Library, SecurityItemId.Travel, typeof(Travel), typeof(TravelLibrary))]
        [Feature(FeatureId.LibraryTravel)]
        Travel = 82,

        /// <summary>
        /// a work schedule
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Library, SecurityItemId.WorkSchedule, typeof(ProPricer.Model.Core.Security.WorkScheduleSecurityInfo))]
        [Feature(FeatureId.LibraryWorkSchedules)]
        [WorkSchedule()]
        WorkSchedule = 83,

        /// <summary>
        /// a curve
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Library, SecurityItemId.Curve, typeof(Curve), typeof(CurveLibrary))]
        [Feature(FeatureId.LibrarySpreadCurves)]
        Curve = 84,

        #endregion Library Management

        #region Proposal Management

        //*** category proposal

        /// <summary>
        /// a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.Proposal, typeof(Proposal), typeof(ProposalCollection))]
        [Feature(FeatureId.All)]
        Proposal = 85,

        #region Proposal (properties)

        /// <summary>
        /// a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal, SecurityItemId.Proposal_GeneralInfo, PermissionSet.BaseComponent)]
        [Feature(FeatureId.PropertiesGeneral)]
        Proposal_GeneralInfo = 86,

        /// <summary>
        /// a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal, SecurityItemId.Proposal_CalendarInfo, PermissionSet.BaseComponent)]
        [Feature(FeatureId.PropertiesCalendar)]
        Proposal_CalendarInfo = 87,

        /// <summary>
        /// a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal, SecurityItemId.Proposal_PricingInfo, PermissionSet.BaseComponent)]
        [Feature(FeatureId.PropertiesPricing)]
        Proposal_PricingInfo = 88,


        /// <summary>
        /// This is a grouping node. It is attached to Proposal and is itself the parent of targets
        /// 90 and 91. Its number must stay distinct from theirs because the children refer to it by
        /// enum member. Renaming or removing it breaks both child declarations at compile time.
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal, SecurityItemId.Proposal_ThreePointEstimateRelatedInfo, PermissionSet.BaseComponent)]
        [Feature(FeatureId.PropertiesThreePointEstimate)]
        Proposal_ThreePointEstimateRelatedInfo = 89,

        /// <summary>
        /// Its parent is Proposal_ThreePointEstimateRelatedInfo rather than Proposal, so this
        /// target sits one level below the three-point-estimate group and not directly under the
        /// proposal. Moving it to another parent changes where it appears in the hierarchy.
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal_ThreePointEstimateRelatedInfo, SecurityItemId.Proposal_ThreePointEstimateInfo, PermissionSet.BaseComponent)]
        [Feature(FeatureId.PropertiesThreePointEstimate)]
        Proposal_ThreePointEstimateInfo = 90,

        /// <summary>
        /// This is the second child of the three-point-estimate group. Unlike its sibling, it also
        /// carries the TPERateTable marker, so it can be singled out by that marker without
        /// affecting Proposal_ThreePointEstimateInfo.
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal_ThreePointEstimateRelatedInfo, SecurityItemId.Proposal_ThreePointEstimateRateInfo, PermissionSet.BaseComponent)]
        [Feature(FeatureId.PropertiesThreePointEstimate)]
        [TPERateTable()]
        Proposal_ThreePointEstimateRateInfo = 91,

        /// <summary>
        /// This groups the summary-field properties under Proposal and is the parent of targets 93
        /// and 94. All three share PropertiesSummaryFields.
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal, SecurityItemId.Proposal_SummaryFieldRelatedInfo, PermissionSet.BaseComponent)]
        [Feature(FeatureId.PropertiesSummaryFields)]
        Proposal_SummaryFieldRelatedInfo = 92,

        /// <summary>
        /// This is the first child of the summary-field group. It passes no entity type, only a
        /// PermissionSet.BaseComponent.
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal_SummaryFieldRelatedInfo, SecurityItemId.Proposal_SummaryFieldInfo, PermissionSet.BaseComponent)]
        [Feature(FeatureId.PropertiesSummaryFields)]
        Proposal_SummaryFieldInfo = 93,

        /// <summary>
        /// This is the second child of the summary-field group. Unlike its sibling, it names an
        /// entity type (SummaryFieldMap) along with PermissionSet.BaseComponent.
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal_SummaryFieldRelatedInfo, SecurityItemId.Proposal_SummaryFieldMapInfo, typeof(SummaryFieldMap), PermissionSet.BaseComponent)]
        [Feature(FeatureId.PropertiesSummaryFields)]
        Proposal_SummaryFieldMapInfo = 94,

        /// <summary>
        /// This groups the resource-field properties under Proposal and is the parent of targets 96
        /// and 97. All three share PropertiesResourceFields.
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal, SecurityItemId.Proposal_ResourceFieldRelatedInfo, PermissionSet.BaseComponent)]
        [Feature(FeatureId.PropertiesResourceFields)]
        Proposal_ResourceFieldRelatedInfo = 95,

        /// <summary>
        /// This is the first child of the resource-field group. It passes no entity type, only a
        /// PermissionSet.BaseComponent.
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal_ResourceFieldRelatedInfo, SecurityItemId.Proposal_ResourceFieldInfo, PermissionSet.BaseComponent)]
        [Feature(FeatureId.PropertiesResourceFields)]
        Proposal_ResourceFieldInfo = 96,

        /// <summary>
        /// This is the second child of the resource-field group. It names ResourceInfoMap as its
        /// entity type.
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal_ResourceFieldRelatedInfo, SecurityItemId.Proposal_ResourceInfoMap, typeof(ResourceInfoMap), PermissionSet.BaseComponent)]
        [Feature(FeatureId.PropertiesResourceFields)]
        Proposal_ResourceInfoMap = 97,

        /// <summary>
        /// a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal, SecurityItemId.Proposal_TaskInputInfo, PermissionSet.BaseComponent)]
        [Feature(FeatureId.PropertiesTaskInput)]
        Proposal_TaskInputInfo = 98,

        /// <summary>
        /// a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal, SecurityItemId.Proposal_TravelInfo, PermissionSet.BaseComponent)]
        [Feature(FeatureId.PropertiesTravel)]
        Proposal_TravelInfo = 99,

        /// <summary>
        /// a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal, SecurityItemId.Proposal_ResourceAllocationInfo, PermissionSet.BaseComponent)]
        [Feature(FeatureId.PropertiesResourceAllocations)]
        Proposal_ResourceAllocationInfo = 100,

        /// <summary>
        /// a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal, SecurityItemId.Proposal_CerInfo, PermissionSet.BaseComponent)]
        [Feature(FeatureId.PropertiesProposalCERs)]
        Proposal_CerInfo = 101,

        /// <summary>
        /// a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal, SecurityItemId.Proposal_CurrencyInfo, PermissionSet.BaseComponent)]
        [Feature(FeatureId.PropertiesCurrency)]
        Proposal_CurrencyInfo = 102,

        /// <summary>
        /// a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal, SecurityItemId.Proposal_PermissionInfo, PermissionSet.BaseComponent, LockedProposalRelevance = Core.Security.LockedProposalRelevance.NotRelevant)]
        [Feature(FeatureId.PropertiesProposalRights)]
        Proposal_PermissionInfo = 103,

        /// <summary>
        /// a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal, SecurityItemId.Proposal_TaskPermissionInfo, PermissionSet.BaseComponent, LockedProposalRelevance = Core.Security.LockedProposalRelevance.NotRelevant)]
        [Feature(FeatureId.PropertiesTaskRights)]
        Proposal_TaskPermissionInfo = 104,

        /// <summary>
        /// a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal, SecurityItemId.Proposal_Notes, typeof(ProposalNotes), PermissionSet.BaseComponent)]
        [Feature(FeatureId.PropertiesNotes)]
        Proposal_Notes = 105,


        /// <summary>
        /// a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal, SecurityItemId.Proposal_ReportRelatedInfo, PermissionSet.BaseComponent)]
        [Feature(FeatureId.PropertiesReportsOptions)]
        Proposal_ReportRelatedInfo = 106,
        /// <summary>
        /// a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal_ReportRelatedInfo, SecurityItemId.Proposal_ReportHeaderInfo, PermissionSet.BaseComponent)]
        [Feature(FeatureId.PropertiesReportsOptions)]
        Proposal_ReportHeaderInfo = 107,
        /// <summary>
        /// This is a second-level grouping node. Its parent is Proposal_ReportRelatedInfo, and it
        /// is the parent of the section B, risk assessment, cover sheet, DOE form 4620 and FWP form
        /// targets (109 to 113). That gives a three-level chain: Proposal, then report info, then
        /// this node. Unlike its children, it is tied to FeatureId.All.
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal_ReportRelatedInfo, SecurityItemId.Proposal_GovernmentRelatedInfo, PermissionSet.BaseComponent)]
        [Feature(FeatureId.All)]
        Proposal_GovernmentRelatedInfo = 108,
        /// <summary>
        /// a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal_GovernmentRelatedInfo, SecurityItemId.Proposal_SectionBInfo, typeof(SectionBInfo), PermissionSet.BaseComponent)]
        [Feature(FeatureId.PropertiesSectionBInfo)]
        Proposal_SectionBInfo = 109,

        /// <summary>
        /// a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal_GovernmentRelatedInfo, SecurityItemId.Proposal_RiskAssessmentInfo, typeof(RiskAssessments), PermissionSet.BaseComponent)]
        [Feature(FeatureId.PropertiesRiskAssessments)]
        Proposal_RiskAssessmentInfo = 110,

        /// <summary>
        /// a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal_GovernmentRelatedInfo, SecurityItemId.Proposal_CoverSheetInfo, typeof(ProposalCoverSheetInfo), PermissionSet.BaseComponent)]
        [Feature(FeatureId.PropertiesCoverSheetInfo)]
        Proposal_CoverSheetInfo = 111,

        /// <summary>
        /// a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal_GovernmentRelatedInfo, SecurityItemId.Proposal_DOEForm4620Info, typeof(ProposalDOEForm4620Info), PermissionSet.BaseComponent)]
        [Feature(FeatureId.PropertiesDOEForm4620)]
        Proposal_DOEForm4620Info = 112,

        /// <summary>
        /// a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal_GovernmentRelatedInfo, SecurityItemId.Proposal_FWPFormInfo, typeof(ProposalFWPFormInfo), PermissionSet.BaseComponent)]
        [Feature(FeatureId.PropertiesFWPForm)]
        Proposal_FWPFormInfo = 113,

        /// <summary>
        /// a proposal
        /// </summary>

        [SecurityTargetInfo(SecurityTarget.Proposal_ReportRelatedInfo, SecurityItemId.Proposal_PhaseInfo, PermissionSet.BaseComponent)]
        [Feature(FeatureId.PropertiesPhases)]
        Proposal_PhaseInfo = 114,

        /// <summary>
        /// a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal_ReportRelatedInfo, SecurityItemId.Proposal_ReportFooterInfo, PermissionSet.BaseComponent)]
        [Feature(FeatureId.PropertiesReportsOptions)]
        Proposal_ReportFooterInfo = 115,
        /// <summary>
        /// This groups the material-related proposal properties under Proposal and is the parent of
        /// targets 117 and 118. It uses FeatureId.All, while each child names its own feature.
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal, SecurityItemId.Proposal_MaterialRelatedInfo, PermissionSet.BaseComponent)]
        [Feature(FeatureId.All)]
        Proposal_MaterialRelatedInfo = 116,
        /// <summary>
        /// This child of the material group is licensed by PropertiesProducts.
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal_MaterialRelatedInfo, SecurityItemId.Proposal_ProductInfo, PermissionSet.BaseComponent)]
        [Feature(FeatureId.PropertiesProducts)]
        Proposal_ProductInfo = 117,

        /// <summary>
        /// This child of the material group is tied to the same ProposalMaterialConsolidation
        /// feature as the MaterialCostRuleSet target. That feature is not one of the Properties*
        /// features used by its sibling.
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal_MaterialRelatedInfo, SecurityItemId.Proposal_MaterialConsolidationInfo, PermissionSet.BaseComponent)]
        [Feature(FeatureId.ProposalMaterialConsolidation)]
        Proposal_MaterialConsolidationInfo = 118,

        /// <summary>
        /// workflow information
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal, SecurityItemId.Proposal_WorkflowRelatedInfo, PermissionSet.BaseComponent)]
        [Feature(FeatureId.Workflow)]
        Proposal_WorkflowRelatedInfo = 119,

        /// <summary>
        /// workflow information
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal_WorkflowRelatedInfo, SecurityItemId.Proposal_WorkflowInfo, PermissionSet.BaseComponent)]
        [Feature(FeatureId.Workflow)]
        Proposal_WorkflowInfo = 120,

        /// <summary>
        /// workflow information
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal_WorkflowRelatedInfo, SecurityItemId.Proposal_WorkflowRoleInfo, PermissionSet.BaseComponent)]
        [Feature(FeatureId.Workflow)]
        Proposal_WorkflowRoleInfo = 121,

        /// <summary>
        /// workflow information
        /// </summary>
        [SecurityTargetInfo(SecurityTarget.Proposal_WorkflowRelatedInfo, SecurityItemId.Proposal_WorkflowStepInfo, PermissionSet.BaseComponent)]
        [Feature(FeatureId.Workflow)]
        Proposal_WorkflowStepInfo = 122,

        #endregion Proposal (properties)

        /// <summary>
        /// a task
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.Task, typeof(Task), typeof(TaskCollection))]
        [Feature(FeatureId.All)]
        Task = 123,

        /// <summary>
        /// an assignment in a pricing context
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.ResourceAssignment, typeof(ResourceAssignment), typeof(ResourceAssignmentCollection))]
        [Feature(FeatureId.ProposalResourceInput)]
        ResourceAssignment = 124,

        /// <summary>
        /// an activity generator including resource input (./Task/Activity)
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.Activity, typeof(Activity), typeof(ActivityCollection))]
        [Feature(FeatureId.ProposalActivitiesInput)]
        Activity = 125,

        /// <summary>
        /// an assignment in a pricing context
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.FormulaAssignment, typeof(FormulaAssignment), typeof(FormulaAssignmentCollection))]
        [Feature(FeatureId.ProposalFormulaInput)]
        FormulaAssignment = 126,

        /// <summary>
        /// an assignment in a pricing context
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.ResourceSetAssignment, typeof(ResourceSetAssignment), typeof(ResourceSetAssignmentCollection))]
        [Feature(FeatureId.ProposalResourceSetsInput)]
        ResourceSetAssignment = 127,

        /// <summary>
        /// an assignment in a pricing context
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.TravelAssignment, typeof(TravelAssignment), typeof(TravelAssignmentCollection))]
        [Feature(FeatureId.ProposalTravelInput)]
        TravelAssignment = 128,

        /// <summary>
        /// an assignment in a pricing context
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.ResourceGroupAssignment, typeof(ResourceGroupAssignment), typeof(ResourceGroupAssignmentCollection))]
        [Feature(FeatureId.ProposalCERsInput)]
        ResourceGroupAssignment = 129,

        /// <summary>
        /// a material source assignment in a pricing context
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.MaterialAssignment, typeof(MaterialAssignment), typeof(ICoreCollection<MaterialAssignment>))]
        [Feature(FeatureId.ProposalMaterialInput)]
        MaterialAssignment = 130,

        /// <summary>
        /// the rights to see the SOW of tasks (not visible at all without this)
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.TaskSOW, PermissionSet.Component)]
        [Feature(FeatureId.ProposalSOWInput)]
        TaskSOW = 131,

        /// <summary>
        /// the rights to see the BOE of tasks (not visible at all without this)
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.TaskBOE, PermissionSet.Component)]
        [Feature(FeatureId.ProposalBOEInput)]
        TaskBOE = 132,

        /// <summary>
        /// notes of a task
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.TaskNotes, typeof(TaskNotes), PermissionSet.BaseComponent)]
        [Feature(FeatureId.ProposalTaskNotes)]
        TaskNotes = 133,

        /// <summary>
        /// a project resource class
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.LaborCategory, typeof(LaborCategory), typeof(LaborCategoryCollection))]
        [Feature(FeatureId.ProposalRateCard)]
        [RateCard()]
        LaborCategory = 134,

        /// <summary>
        /// a project resource class entry
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.RateCardElement, typeof(RateCardElement), typeof(RateCardElementCollection),
            PermissionSet.BaseComponent)]
        [Feature(FeatureId.ProposalRateCard)] //leave it there although no particular feature
        [RateCard()]
        RateCardElement = 135,

        /// <summary>
        /// edit of task and resource fields
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.FieldEditing, PermissionSet.Access)]
        [Feature(FeatureId.ProposalFieldEditting)]
        FieldEditing = 136,

        /// <summary>
        /// edit of resource assignment fields
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.ResourceFieldEditing, PermissionSet.Access)]
        [Feature(FeatureId.ProposalResourceFieldEditing)]
        ResourceFieldEditing = 137,

        /// <summary>
        /// utilization of work shifts of resources
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.FlexShift, PermissionSet.Access)]
        [Feature(FeatureId.ProposalFlexShift)]
        FlexShift = 138,

        /// <summary>
        /// utilization of target pricing
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.TargetPricing, PermissionSet.Access)]
        [Feature(FeatureId.ProposalTargetPricing)]
        TargetPricing = 139,

        /// <summary>
        /// utilization of target fee
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.TargetFee, PermissionSet.Access)]
        [Feature(FeatureId.ProposalTargetFee)]
        [BurdenRateOverride()]
        TargetFee = 140,

        /// <summary>
        /// runtime configuration: utilization of resource invoice changes; pseudo des
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.ResourceChanges, PermissionSet.Access)]
        [Feature(FeatureId.ProposalResourceChanges)]
        ResourceChanges = 141,

        /// <summary>
        /// runtime configuration: utilization of material quantity redistribution
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.MaterialQuantityRedistribution, PermissionSet.Access)]
        [Feature(FeatureId.ProposalMaterialQuantityRedistribution)]
        MaterialQuantityRedistribution = 142,

        /// <summary>
        /// runtime configuration: utilization of resource time distribution
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.ResourceDistribution, PermissionSet.Access)]
        [Feature(FeatureId.ProposalResourceDistribution)]
        ResourceDistribution = 143,

        /// <summary>
        /// runtime configuration: utilization of resource switching
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.ResourceSwitching, PermissionSet.Access)]
        [Feature(FeatureId.ProposalResourceSwitching)]
        ResourceSwitching = 144,

        /// <summary>
        /// runtime configuration: utilization of travel switching
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.TravelSwitching, PermissionSet.Access)]
        [Feature(FeatureId.ProposalTravelSwitching)]
        TravelSwitching = 145,

        /// <summary>
        /// subroutines log
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.ProcessLog, PermissionSet.Access)]
        [Feature(FeatureId.ProposalProcessLog)]
        ProcessLog = 146,

        /// <summary>
        /// the function of building up and enforcing an overhead table
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.BuildTitleTable, PermissionSet.Access)]
        [Feature(FeatureId.ProposalBuildTitleTable)]
        BuildTitleTable = 147,

        /// <summary>
        /// the function of merging proposals
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.MergeProposals, PermissionSet.Access)]
        [Feature(FeatureId.ProposalsMerge)]
        MergeProposals = 148,

        /// <summary>
        /// the function of updating proposals in situ by pricing them
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.ProposalUpdate, PermissionSet.Access)]
        [Feature(FeatureId.All)]
        ProposalUpdate = 149,

        /// <summary>
        /// selection tuple of tasks of a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.TaskSelection, typeof(TaskSelection), typeof(TaskSelectionCollection))]
        [Feature(FeatureId.ProposalTaskSelection)]
        TaskSelection = 150,

        /// <summary>
        /// selection tuple of resources of a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.ResourceSelection, typeof(ResourceSelection), typeof(ResourceSelectionCollection))]
        [Feature(FeatureId.ProposalResourceSelection)]
        ResourceSelection = 151,

        /// <summary>
        /// the direct cost of a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.DirectCost, PermissionSet.Access)]
        [Feature(FeatureId.All)]
        DirectCost = 152,

        /// <summary>
        /// the burden cost of a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.BurdenCost, PermissionSet.Access)]
        [Feature(FeatureId.All)]
        BurdenCost = 153,

        /// <summary>
        /// rate band override
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.OverrideRateBand, PermissionSet.Access)]
        [Feature(FeatureId.All)]
        [RateBand()]
        OverrideRateBand = 154,

        /// <summary>
        /// burden pool override
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.OverrideBurdenPool, PermissionSet.Access)]
        [Feature(FeatureId.All)]
        [BurdenRateOverride()]
        OverrideBurdenPool = 155,

        /// <summary>
        /// fee override
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.OverrideFee, PermissionSet.Access)]
        [Feature(FeatureId.All)]
        [BurdenRateOverride()]
        OverrideFee = 156,

        /// <summary>
        /// calendar override
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.OverrideCalendar, PermissionSet.Access)]
        [Feature(FeatureId.All)]
        [AccountingCalendar()]
        OverrideCalendar = 157,

        /// <summary>
        /// burden rate overrides of a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.BurdenRateOverrides, typeof(BurdenRateOverride), typeof(BurdenRateOverrideCollection), PermissionSet.BaseComponent)]
        [Feature(FeatureId.ProposalOverrideIndirectRates)]
        [BurdenRateOverride()]
        BurdenRateOverrides = 158,

        /// <summary>
        /// band rate overrides of a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.BandRateOverrides, typeof(BandRateOverride), typeof(BandRateOverrideCollection), PermissionSet.BaseComponent)]
        [Feature(FeatureId.ProposalOverrideRateBands)]
        [RateBand()]
        BandRateOverrides = 159,

        /// <summary>
        /// scheduled rate overrides of a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.ScheduledRateOverrides, typeof(ScheduledRateOverride), typeof(ScheduledRateOverrideCollection), PermissionSet.BaseComponent)]
        [Feature(FeatureId.ProposalOverrideScheduledRates)]
        ScheduledRateOverrides = 160,

        /// <summary>
        /// hourly/com rule overrides of a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.DirectRateOverrides, typeof(DirectRateOverride), typeof(DirectRateOverrideCollection), PermissionSet.BaseComponent)]
        [Feature(FeatureId.ProposalOverrideDirectRates)]
        [DirectRateOverride()]
        DirectRateOverrides = 161,

        /// <summary>
        /// exchange rate overrides of a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.ExchangeRateOverrides, typeof(ExchangeRateOverride), typeof(ExchangeRateOverrideCollection), PermissionSet.BaseComponent)]
        [Feature(FeatureId.ProposalOverrideExchangeRates)]
        ExchangeRateOverrides = 162,

        /// <summary>
        /// travel rate overrides of a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.TravelRateOverrides, typeof(TravelRateOverride), typeof(TravelRateOverrideCollection), PermissionSet.BaseComponent)]
        [Feature(FeatureId.ProposalOverrideTravelRates)]
        TravelRateOverrides = 163,

        /// <summary>
        /// factor rate overrides of a proposal
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Proposal, SecurityItemId.FactorRateOverrides, typeof(FactorRateOverride), typeof(FactorRateOverrideCollection), PermissionSet.BaseComponent)]
        [Feature(FeatureId.ProposalOverrideCERFactors)]
        FactorRateOverrides = 164,

        /// <summary>
        /// the function of exporting proposals to ASCII
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.ImportExport, SecurityItemId.ExportASCII, PermissionSet.Access)]
        [Feature(FeatureId.ExportASCII)]
        ExportASCII = 165,

        /// <summary>
        /// the function of exporting proposals to XML
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.ImportExport, SecurityItemId.ExportXML, PermissionSet.Access)]
        [Feature(FeatureId.ExportXML)]
        ExportXML = 166,

        /// <summary>
        /// the function of exporting proposal resource data for conversion with the generic report bundle
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.ImportExport, SecurityItemId.ExportProposal, PermissionSet.Access)]
        [Feature(FeatureId.ExportProposal)]
        ExportProposal = 167,

        /// <summary>
        /// the function of exporting proposals to Excel
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.ImportExport, SecurityItemId.ExportExcel, PermissionSet.Access)]
        [Feature(FeatureId.ExportExcelSpreadsheet)]
        ExportExcel = 168,

        /// <summary>
        /// the function of exporting sub-contractor data to ASCII / text
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.ImportExport, SecurityItemId.ExportSubcontractor, PermissionSet.Access)]
        [Feature(FeatureId.ExportSubcontractorData)]
        ExportSubcontractor = 169,

        /// <summary>
        /// the function of exporting inter-divisional data to ASCII / text
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.ImportExport, SecurityItemId.ExportInterdivisional, PermissionSet.Access)]
        [Feature(FeatureId.ExportInterdivisionalData)]
        ExportInterdivisional = 170,

        /// <summary>
        /// the function of exporting proposals to MS/Project
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.ImportExport, SecurityItemId.ExportMSProject, PermissionSet.Access)]
        [Feature(FeatureId.ExportMicrosoftProject)]
        ExportMSProject = 171,

        /// <summary>
        /// the function of importing proposals from ASCII
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.ImportExport, SecurityItemId.ImportASCII, PermissionSet.Access)]
        [Feature(FeatureId.ImportASCII)]
        ImportASCII = 172,

        /// <summary>
        /// the function of importing proposals from XML
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.ImportExport, SecurityItemId.ImportXML, PermissionSet.Access)]
        [Feature(FeatureId.ImportXML)]
        ImportXML = 173,

        /// <summary>
        /// the function of importing sub-contractor data as pseudo resources
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.ImportExport, SecurityItemId.ImportSubcontractor, PermissionSet.Access)]
        [Feature(FeatureId.ImportSubcontractorData)]
        ImportSubcontractor = 174,

        /// <summary>
        /// the function of importing subsequent division results as pseudo resources
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.ImportExport, SecurityItemId.ImportInterdivisional, PermissionSet.Access)]
        [Feature(FeatureId.ImportInterdivisionalData)]
        ImportInterdivisional = 175,

        /// <summary>
        /// the function of importing proposals from MS/Project, possibly created by MS/Project's resource leveling
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.ImportExport, SecurityItemId.ImportMSProject, PermissionSet.Access)]
        [Feature(FeatureId.ImportMicrosoftProject)]
        ImportMSProject = 176,

        /// <summary>
        /// the function of preparing data for offloading to Exchange Site Government
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.ImportExport, SecurityItemId.PrepareForGovernment, PermissionSet.Access)]
        [Feature(FeatureId.ExportPrepareForGovernment)]
        PrepareForGovernment = 177,

        /// <summary>
        /// the function of preparing data for offloading to Exchange Site Contractor
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.ImportExport, SecurityItemId.PrepareForContractor, PermissionSet.Access)]
        [Feature(FeatureId.ExportPrepareForContractor)]
        PrepareForContractor = 178,

        /// <summary>
        /// archiving of proposals
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.ImportExport, SecurityItemId.ArchiveProposal, PermissionSet.Access, LockedProposalRelevance = Core.Security.LockedProposalRelevance.NotRelevant)]
        [Feature(FeatureId.ArchiveProposalData)]
        ArchiveProposal = 179,

        /// <summary>
        /// archiving of global data
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.ImportExport, SecurityItemId.ArchiveGlobal, PermissionSet.Access, LockedProposalRelevance = Core.Security.LockedProposalRelevance.NotRelevant)]
        [Feature(FeatureId.ArchiveGlobalData)]
        ArchiveGlobal = 180,

        /// <summary>
        /// restoring of proposals
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.ImportExport, SecurityItemId.RestoreProposal, PermissionSet.Access, LockedProposalRelevance = Core.Security.LockedProposalRelevance.NotRelevant)]
        [Feature(FeatureId.RestoreProposalData)]
        RestoreProposal = 181,

        /// <summary>
        /// restoring of global data
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.ImportExport, SecurityItemId.RestoreGlobal, PermissionSet.Access, LockedProposalRelevance = Core.Security.LockedProposalRelevance.NotRelevant)]
        [Feature(FeatureId.RestoreGlobalData)]
        RestoreGlobal = 182,

        #endregion Proposal Management

        #region Report Management

        /// <summary>
        /// a regular report
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Report, SecurityItemId.RegularReport, typeof(RegularReportSecurityInfo))]
        [Feature(FeatureId.All)]
        RegularReport = 183,

        /// <summary>
        /// a batch report
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Report, SecurityItemId.BatchReport, typeof(BatchReportSecurityInfo))]
        [Feature(FeatureId.ReportBatch)]
        BatchReport = 184,

        /// <summary>
        /// This is a report resource table. Like the regular and batch report targets, it is
        /// described by a *SecurityInfo type rather than by an entity and collection pair.
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Report, SecurityItemId.ResourceTable, typeof(ResourceTableSecurityInfo))]
        [Feature(FeatureId.ReportResourceTables)]
        ResourceTable = 185,

        #endregion Report Management

        #region Project Management

        /// <summary>
        /// a project
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Project, SecurityItemId.Project, typeof(Project), typeof(ProjectCollection))]
        [Feature(FeatureId.Projects)]
        Project = 186,

        #endregion Project Management

        /// <summary>
        /// Rights for projects
        /// </summary>
        [SecurityTargetInfo(SecurityCategory.Project, SecurityItemId.ProjectPermissionInfo, PermissionSet.BaseComponent)]
        [Feature(FeatureId.Projects)]
        ProjectPermissionInfo = 187,
    }
}
