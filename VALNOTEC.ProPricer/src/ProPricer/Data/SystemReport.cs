/*
 * Builds a fixed catalog of built-in reports from the Keys enum, where each member carries
 * attributes giving its Guid, its category key and its feature id. When the type is first used,
 * the static field initializer creates the empty Items collection, and then the static constructor
 * body walks the keys and adds one SystemReport for each key that passes two filters:
 * DataModel.IsDefined and a category that resolves in SystemReportCategory.Items. Each instance
 * reads its display name and description from ReportInfo entries named after its member and never
 * changes afterward. Callers share the one Items collection and never construct reports
 * themselves.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Client.Model.Core.Features;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model;
using static VALNOTEC.ProPricer.Data.DataModelSupport;

namespace VALNOTEC.ProPricer.Data {
  /// <summary>
  /// A built-in report, identified by a fixed Guid and tied to a category and to a licensed feature
  /// through attributes on its Keys member. Name and description are read from report resources
  /// when the report is built.
  /// </summary>
  public sealed class SystemReport : IKeyProvider<SystemReport.Keys>, IIdProvider<EntityId> {
    // ReSharper disable InconsistentNaming
    public enum Keys {
      /// <summary>
      /// Each member carries three attributes. Id gives the report its identity, Category names a
      /// SystemReportCategory key that must resolve for the report to load, and Feature names the
      /// licensed feature. Example: AdhocCostBreakdown needs the Adhoc category to be present in
      /// SystemReportCategory.Items and reads "AdhocCostBreakdown_Name" from ReportInfo.
      /// </summary>
      [Id("1df889f7-0f08-498a-a9d2-d1769e24e311")]
      [Category(SystemReportCategory.Keys.Adhoc)]
      [Feature(FeatureId.ReportAdHocCostBreakdown)]
      AdhocCostBreakdown,

      /// <summary>
      /// No member sets an explicit number, so the underlying values follow declaration position:
      /// AdhocCostBreakdown is 0 and AnnualCostBreakdown is 1. Inserting a member shifts the
      /// numeric value of every later one, so anything that stores the integer instead of the Id
      /// attribute would point at a different report.
      /// </summary>
      [Id("4eaf4c3f-57c9-4db6-9f24-2e6837fc8f56")]
      [Category(SystemReportCategory.Keys.CostBreakdown)]
      [Feature(FeatureId.ReportAnnualCostBreakdown)]
      AnnualCostBreakdown,

      [Id("7f35fcc7-b0d3-467f-a9e4-9c6b23ef82c1")]
      [Category(SystemReportCategory.Keys.Summary)]
      [Feature(FeatureId.ReportAnnualCostSummary)]
      AnnualCostSummary,

      [Id("97404bf8-8fbe-4fab-af9d-ff81e99b5b55")]
      [Category(SystemReportCategory.Keys.Material)]
      [Feature(FeatureId.ReportAssemblyLibrary)]
      AssemblyLibrary,

      [Id("5c642d4e-84b5-4cc1-9eac-49ce31b743db")]
      [Category(SystemReportCategory.Keys.Task)]
      [Feature(FeatureId.ReportBidCostWorksheet)]
      BidCostWorksheet,

      [Id("8b247682-e032-4536-84b6-79ee60f509f0")]
      [Category(SystemReportCategory.Keys.Material)]
      [Feature(FeatureId.ReportBillOfMaterials)]
      BillOfMaterials,

      /// <summary>
      /// The member name and its Feature name differ here, BurdenPoolLibrary against
      /// ReportIndirectPoolLibrary. Resource lookups use only the member name, so the entries must
      /// be "BurdenPoolLibrary_Name" and "BurdenPoolLibrary_Description".
      /// </summary>
      [Id("7835e152-c486-475e-bf7d-77c6fdfe4817")]
      [Category(SystemReportCategory.Keys.Miscellaneous)]
      [Feature(FeatureId.ReportIndirectPoolLibrary)]
      BurdenPoolLibrary,

      /// <summary>
      /// As with the pool library above, the resource keys come from "BurdenRate", not from the
      /// feature name ReportIndirectRate, so renaming the feature does not affect ReportInfo.
      /// </summary>
      [Id("cf1b95de-f451-4962-9ce7-db7120e86ee7")]
      [Category(SystemReportCategory.Keys.Rate)]
      [Feature(FeatureId.ReportIndirectRate)]
      BurdenRate,

      /// <summary>
      /// Digits in a member name carry into the resource keys unchanged, giving "DDForm1861_Name".
      /// Several members share GovernmentFormats, so if that category fails to resolve, all of them
      /// drop from Items together.
      /// </summary>
      [Id("87934f3d-9ec8-4e06-95fe-71e123a5feeb")]
      [Category(SystemReportCategory.Keys.GovernmentFormats)]
      [Feature(FeatureId.ReportDDForm1861)]
      DDForm1861,

      [Id("2a7820a2-c4fd-4362-b4f5-0c13be7e5262")]
      [Category(SystemReportCategory.Keys.CostBreakdown)]
      [Feature(FeatureId.ReportDetailCostBreakdown)]
      DetailCostBreakdown,

      [Id("35c9f3e8-af81-42e3-9203-d657281b2195")]
      [Category(SystemReportCategory.Keys.Travel)]
      [Feature(FeatureId.ReportDetailGroupTravel)]
      DetailGroupTravel,

      [Id("656b07b8-f9f4-4cd2-930d-46fbab68228c")]
      [Category(SystemReportCategory.Keys.Travel)]
      [Feature(FeatureId.ReportDetailTravel)]
      DetailTravel,

      [Id("f801aee1-1935-4693-ae7b-f64927fca8b9")]
      [Category(SystemReportCategory.Keys.Rate)]
      [Feature(FeatureId.ReportDirectRate)]
      DirectRate,

      [Id("5ceaacc8-82f6-4d7d-bd73-534ac81c8987")]
      [Category(SystemReportCategory.Keys.Summary)]
      [Feature(FeatureId.ReportElementMatrix)]
      ElementMatrix,

      [Id("ae2921a7-dbb9-4443-80f7-610076f9c8fd")]
      [Category(SystemReportCategory.Keys.Summary)]
      [Feature(FeatureId.ReportElementsOfCost)]
      ElementsOfCost,

      [Id("4021619e-40ca-4546-a567-d90044df339e")]
      [Category(SystemReportCategory.Keys.Summary)]
      [Feature(FeatureId.ReportFiscalYearSummary)]
      FiscalYearSummary,

      /// <summary>
      /// The casing differs between MaterialAdhoc and ReportMaterialAdHoc. The resource key follows
      /// the member exactly, giving "MaterialAdhoc_Name", so a ReportInfo entry spelled with
      /// "AdHoc" would not match.
      /// </summary>
      [Id("0b6d88e4-2ef1-408e-aef4-9beaeb3865cb")]
      [Category(SystemReportCategory.Keys.Material)]
      [Feature(FeatureId.ReportMaterialAdHoc)]
      MaterialAdhoc,

      [Id("2ca899c5-d8c9-42ba-b6fd-824fc38795b3")]
      [Category(SystemReportCategory.Keys.Material)]
      [Feature(FeatureId.ReportMaterialCostAdHoc)]
      MaterialCostAdhoc,

      [Id("1f58b09e-5e09-4631-8e84-7e8346b919ac")]
      [Category(SystemReportCategory.Keys.Material)]
      [Feature(FeatureId.ReportMaterialCosts)]
      MaterialCosts,

      [Id("2f5b7743-bd87-4c4e-81de-a16efacf03df")]
      [Category(SystemReportCategory.Keys.CostBreakdown)]
      [Feature(FeatureId.ReportMonthlyCostBreakdown)]
      MonthlyCostBreakdown,

      [Id("bf324629-0b14-4ec1-a4d9-1a9b3320e2de")]
      [Category(SystemReportCategory.Keys.Material)]
      [Feature(FeatureId.ReportPartLibrary)]
      PartLibrary,

      [Id("ff71d1e6-e9ed-40f2-9b86-557abf973681")]
      [Category(SystemReportCategory.Keys.Miscellaneous)]
      [Feature(FeatureId.ReportProposalLog)]
      ProposalLog,

      [Id("0aca4bd6-20cb-4e92-b578-d580de6c2388")]
      [Category(SystemReportCategory.Keys.CostBreakdown)]
      [Feature(FeatureId.ReportQuarterlyCostBreakdown)]
      QuarterlyCostBreakdown,

      [Id("5804d250-f63f-4529-9af3-6758ad69eabe")]
      [Category(SystemReportCategory.Keys.CostBreakdown)]
      [Feature(FeatureId.ReportResourceCostBreakdown)]
      ResourceCostBreakdown,

      [Id("f268ee7c-5896-4d7b-bf1b-b79044615d48")]
      [Category(SystemReportCategory.Keys.Summary)]
      [Feature(FeatureId.ReportResourceElementMatrix)]
      ResourceElementMatrix,

      [Id("8a573150-6663-43b2-90ee-2d603d001dc8")]
      [Category(SystemReportCategory.Keys.Miscellaneous)]
      [Feature(FeatureId.ReportResourceLibrary)]
      ResourceLibrary,

      [Id("e99f6d88-64b7-4b57-a452-5a52d8adfa02")]
      [Category(SystemReportCategory.Keys.Summary)]
      [Feature(FeatureId.ReportResourceSummary)]
      ResourceSummary,

      /// <summary>
      /// This is the second Adhoc member. If the Adhoc category is absent from
      /// SystemReportCategory.Items, both this report and AdhocCostBreakdown are skipped with no
      /// error.
      /// </summary>
      [Id("8125a55e-2931-42da-948d-1ab040598ea4")]
      [Category(SystemReportCategory.Keys.Adhoc)]
      [Feature(FeatureId.ReportSummaryAdHoc)]
      SummaryAdhoc,

      [Id("25d043dd-119e-416b-90c4-22a322130796")]
      [Category(SystemReportCategory.Keys.CostBreakdown)]
      [Feature(FeatureId.ReportSummaryCostBreakdown)]
      SummaryCostBreakdown,

      [Id("aa60b664-d96e-11e0-bba1-7c2c4824019b")]
      [Category(SystemReportCategory.Keys.Summary)]
      [Feature(FeatureId.ReportSummaryElementDetail)]
      SummaryElementDetail,

      [Id("f472b260-ae12-4a80-a1b8-dc065dc74aa9")]
      [Category(SystemReportCategory.Keys.Travel)]
      [Feature(FeatureId.ReportSummaryTravel)]
      SummaryTravel,

      [Id("af2cca7a-a65f-4b3d-b05d-3e694de39e98")]
      [Category(SystemReportCategory.Keys.Task)]
      [Feature(FeatureId.ReportTaskCostSummary)]
      TaskCostSummary,

      [Id("5b937c89-6aa1-481d-bc5e-831dd91121d5")]
      [Category(SystemReportCategory.Keys.Task)]
      [Feature(FeatureId.ReportTimephasedTask)]
      TimephasedTask,

      [Id("ced309d0-a61c-48e3-9261-86a49e4ee227")]
      [Category(SystemReportCategory.Keys.Travel)]
      [Feature(FeatureId.ReportTravelDistributionMatrix)]
      TravelDistributionMatrix,

      [Id("ac0b9f07-d67a-4e17-b8cf-5ed215e0e9cd")]
      [Category(SystemReportCategory.Keys.Travel)]
      [Feature(FeatureId.ReportTravelLibrary)]
      TravelLibrary,

      [Id("8a4448b2-c66a-4449-80a8-e842cace963f")]
      [Category(SystemReportCategory.Keys.CostBreakdown)]
      [Feature(FeatureId.ReportUnitCostBreakdown)]
      UnitCostBreakdown,

      /// <summary>
      /// Declaration order is not alphabetical from this member on. The underlying values, and so
      /// any positional ordering of the keys, follow the order written here, not the names.
      /// </summary>
      [Id("bd022b89-a74f-41cc-8e55-6deabee0b1d7")]
      [Category(SystemReportCategory.Keys.Miscellaneous)]
      [Feature(FeatureId.ReportSpreadCurveLibrary)]
      SpreadCurveLibrary,

      /// <summary>
      /// Guid casing does not matter. Guid parsing ignores case, so upper-case and lower-case forms
      /// give the same value.
      /// </summary>
      [Id("2C18AD7A-D251-489e-81FA-280C39CFD876")]
      [Category(SystemReportCategory.Keys.Rate)]
      [Feature(FeatureId.ReportScheduledRate)]
      ScheduledRate,

      [Id("0AAB9C68-E7E5-4f23-9CC8-CE583C772B4B")]
      [Category(SystemReportCategory.Keys.Summary)]
      [Feature(FeatureId.ReportScheduledRateSummary)]
      ScheduledRateSummary,

      [Id("BF53F9F5-6B56-4b9e-8A88-A4958D0FE42B")]
      [Category(SystemReportCategory.Keys.Miscellaneous)]
      [Feature(FeatureId.ReportAudit)]
      Audit,

      [Id("436F062F-625E-44F0-B4A2-B80CC48DCF6B")]
      [Category(SystemReportCategory.Keys.Miscellaneous)]
      [Feature(FeatureId.ReportResourceSetLibrary)]
      ResourceSetLibrary,

      [Id("3E0B98B0-F36E-4688-B0ED-89AC7EA24E88")]
      [Category(SystemReportCategory.Keys.Rate)]
      [Feature(FeatureId.ReportResourceSet)]
      ResourceSet,

      [Id("D8CCD804-12F1-4d8e-8E7E-67623213DC8A")]
      [Category(SystemReportCategory.Keys.Miscellaneous)]
      [Feature(FeatureId.ReportCERLibrary)]
      CERLibrary,

      /// <summary>
      /// Member names are unique within an enum, so resource keys built from them cannot collide.
      /// "CER_Name" and "CERLibrary_Name" stay distinct even though one name is a prefix of the
      /// other.
      /// </summary>
      [Id("45643EEB-FC12-4D59-A56F-59674ABD6E0A")]
      [Category(SystemReportCategory.Keys.Rate)]
      [Feature(FeatureId.ReportCER)]
      CER,

      [Id("9938CF12-D8A6-4ada-AECB-7612AC84ABF9")]
      [Category(SystemReportCategory.Keys.Miscellaneous)]
      [Feature(FeatureId.ReportRoleRights)]
      RoleRights,

      [Id("93009E9F-E3AB-4712-ABC1-6C95135EF18E")]
      [Category(SystemReportCategory.Keys.Miscellaneous)]
      [Feature(FeatureId.ReportUserProfile)]
      UserProfile,

      [Id("C4081564-EB00-4410-89C6-F05DA9F8D4BD")]
      [Category(SystemReportCategory.Keys.Comparison)]
      [Feature(FeatureId.ReportComparisonAnnualCostBreakdown)]
      ComparisonAnnualCostBreakdown,

      [Id("671970C3-5E78-4829-8F86-58FF3701573C")]
      [Category(SystemReportCategory.Keys.Comparison)]
      [Feature(FeatureId.ReportComparisonAnnualCostSummary)]
      ComparisonAnnualCostSummary,

      [Id("7E296125-7378-4A95-9D27-AA5F8A90696D")]
      [Category(SystemReportCategory.Keys.Comparison)]
      [Feature(FeatureId.ReportComparisonDetailCostBreakdown)]
      ComparisonDetailCostBreakdown,

      [Id("D1850137-765D-49FD-AE17-1EAD0471CBBA")]
      [Category(SystemReportCategory.Keys.Comparison)]
      [Feature(FeatureId.ReportComparisonElementMatrix)]
      ComparisonElementMatrix,

      [Id("1024EF93-02BA-4D63-ACA7-5F1F82895AE1")]
      [Category(SystemReportCategory.Keys.Comparison)]
      [Feature(FeatureId.ReportComparisonMonthlyCostBreakdown)]
      ComparisonMonthlyCostBreakdown,

      [Id("0914DE6B-5EF9-475B-BA19-E911D1E12693")]
      [Category(SystemReportCategory.Keys.Comparison)]
      [Feature(FeatureId.ReportComparisonQuarterlyCostBreakdown)]
      ComparisonQuarterlyCostBreakdown,

      [Id("AD1B9ED3-F03D-4BDF-92BF-E545EA87D82A")]
      [Category(SystemReportCategory.Keys.Comparison)]
      [Feature(FeatureId.ReportComparisonResourceElementMatrix)]
      ComparisonResourceElementMatrix,

      [Id("38817545-6F4B-4EB7-8B05-4797C17FE55F")]
      [Category(SystemReportCategory.Keys.Comparison)]
      [Feature(FeatureId.ReportComparisonSummaryCostBreakdown)]
      ComparisonSummaryCostBreakdown,

      [Id("AB0650B3-0F05-4DF7-A3E5-03EC2CED900D")]
      [Category(SystemReportCategory.Keys.Miscellaneous)]
      [Feature(FeatureId.ReportLockedProposalRights)]
      LockedProposalRights,

      [Id("E873C95C-E1F9-4CB0-8B7D-D1E3892508B7")]
      [Category(SystemReportCategory.Keys.Rate)]
      [Feature(FeatureId.ReportExchangeRate)]
      ExchangeRate,

      [Id("21F3AE5E-0C3E-4C45-B433-C4394423E366")]
      [Category(SystemReportCategory.Keys.CostBreakdown)]
      [Feature(FeatureId.ReportResourceCurrencyMatrix)]
      ResourceCurrencyMatrix,

      [Id("6FDF9663-94D7-424C-9C6D-CB256E077486")]
      [Category(SystemReportCategory.Keys.Rate)]
      [Feature(FeatureId.ReportTravelRate)]
      TravelRate,

      [Id("8A40F1CB-CA35-4F43-995B-BEE527289056")]
      [Category(SystemReportCategory.Keys.Task)]
      [Feature(FeatureId.ReportActivityDetail)]
      ActivityDetail,

      [Id("4F8CA18D-BC1F-4D1C-A4DF-5D8C764F76EE")]
      [Category(SystemReportCategory.Keys.Task)]
      [Feature(FeatureId.ReportCERData)]
      CERData,

      [Id("425E5AC4-F6D7-48DC-B9AA-59B218B6563C")]
      [Category(SystemReportCategory.Keys.Miscellaneous)]
      [Feature(FeatureId.ReportAlgorithm)]
      Algorithm,

      [Id("EA686DAC-A312-4105-BD4D-B55B8F585A4A")]
      [Category(SystemReportCategory.Keys.Task)]
      [Feature(FeatureId.ReportSummaryEquivalentHeadDistribution)]
      SummaryEquivalentHeadDistribution,

      [Id("8B61D9B5-96BB-4CB8-8B74-15DE00F61F37")]
      [Category(SystemReportCategory.Keys.Rate)]
      [Feature(FeatureId.ReportProposalRate)]
      ProposalRate,

      [Id("D7B0A885-31C4-4C39-830B-84E27A989C81")]
      [Category(SystemReportCategory.Keys.Miscellaneous)]
      [Feature(FeatureId.ReportComparisonProjectLog)]
      [Project]
      ComparisonProjectLog,

      /// <summary>
      /// ComparisonProject is used by this member and by the other ComparisonProject* reports
      /// below, but not by ComparisonProjectLog above.
      /// </summary>
      [Id("32FA27A0-94D5-4ED7-ADAB-972C4CC244A7")]
      [Category(SystemReportCategory.Keys.ComparisonProject)]
      [Feature(FeatureId.ReportComparisonProjectDetail)]
      ComparisonProjectDetail,

      [Id("2642F24E-5ECA-4781-84B0-F3DDA6A5528D")]
      [Category(SystemReportCategory.Keys.ComparisonProject)]
      [Feature(FeatureId.ReportComparisonProjectRate)]
      ComparisonProjectRate,

      [Id("A9A3BEF8-50DE-47F6-88F5-E4D160319974")]
      [Category(SystemReportCategory.Keys.ComparisonProject)]
      [Feature(FeatureId.ReportComparisonProjectSummary)]
      ComparisonProjectSummary,

      [Id("F0B63398-3B3E-489D-8C3D-CB80925396E4")]
      [Category(SystemReportCategory.Keys.Miscellaneous)]
      [Feature(FeatureId.ReportCERFactorLibrary)]
      CERFactorLibrary,

      /// <summary>
      /// This member carries an extra [RateBand] marker, as do RateBand and DirectRateBuildUp.
      /// While Items is built, the static constructor below reads only Id and Category directly.
      /// </summary>
      [Id("C41120D0-AA7F-4775-AF91-734006E6C8EA")]
      [Category(SystemReportCategory.Keys.Miscellaneous)]
      [Feature(FeatureId.ReportRateBandLibrary)]
      [RateBand]
      RateBandLibrary,

      [Id("A707BE91-A640-4914-AC81-DD3995B249C5")]
      [Category(SystemReportCategory.Keys.Rate)]
      [Feature(FeatureId.ReportCERFactor)]
      CERFactor,

      /// <summary>
      /// This member also carries [RateBand], like RateBandLibrary, but its category is Rate rather
      /// than Miscellaneous.
      /// </summary>
      [Id("1D790739-B007-45EE-9D44-EA4EE1C4A828")]
      [Category(SystemReportCategory.Keys.Rate)]
      [Feature(FeatureId.ReportRateBand)]
      [RateBand]
      RateBand,

      [Id("F25B6696-17EC-4A42-BA61-27CC07E2DFE0")]
      [Category(SystemReportCategory.Keys.GovernmentFormats)]
      [Feature(FeatureId.ReportProposalCoverSheet)]
      ProposalCoverSheet,

      [Id("8CC2EAD2-FAA8-41EB-A5F7-8840B1604E9C")]
      [Category(SystemReportCategory.Keys.GovernmentFormats)]
      [Feature(FeatureId.ReportDDForm1547)]
      DDForm1547,

      [Id("23654831-9B4D-481B-9939-D12597D494FB")]
      [Category(SystemReportCategory.Keys.Task)]
      [Feature(FeatureId.ReportTaskText)]
      TaskText,

      [Id("E5D8D7E1-E7B6-4382-B039-2E5CF3CE779C")]
      [Category(SystemReportCategory.Keys.Rate)]
      [Feature(FeatureId.ReportRateBuildUp)]
      RateBuildUp,

      [Id("6D15547F-7859-4F20-8A1C-4A86EBF3B100")]
      [Category(SystemReportCategory.Keys.GovernmentFormats)]
      [Feature(FeatureId.ReportLineItemSummary)]
      LineItemSummary,

      [Id("A3441753-E93B-4D1D-849A-7D7F10616F72")]
      [Category(SystemReportCategory.Keys.CostBreakdown)]
      [Feature(FeatureId.ReportDetailPhaseCostBreakdown)]
      DetailPhaseCostBreakdown,

      [Id("9722A7DE-1F9B-4092-870F-2BCD683462EA")]
      [Category(SystemReportCategory.Keys.Comparison)]
      [Feature(FeatureId.ReportComparisonDetailPhaseCostBreakdown)]
      ComparisonDetailPhaseCostBreakdown,

      /// <summary>
      /// The member is singular and its feature is plural (ReportResourceAllocations). The resource
      /// entries must be "ResourceAllocation_Name" and "ResourceAllocation_Description".
      /// </summary>
      [Id("24A77D59-4444-4276-8E36-CB6C7BD3177B")]
      [Category(SystemReportCategory.Keys.Task)]
      [Feature(FeatureId.ReportResourceAllocations)]
      ResourceAllocation,

      [Id("25C9C82A-C711-4809-8A23-64836C6FFF30")]
      [Category(SystemReportCategory.Keys.Miscellaneous)]
      [Feature(FeatureId.ReportWorkflowLog)]
      WorkflowLog,

      [Id("7F50577D-5646-4536-9131-0D3AF52B893E")]
      [Category(SystemReportCategory.Keys.Miscellaneous)]
      [Feature(FeatureId.ReportTaskWorkflowStatus)]
      TaskWorkflowStatus,

      /// <summary>
      /// The same singular and plural split applies here: the member is WorkflowRole and the
      /// feature is ReportWorkflowRoles. ReportInfo must use the member's spelling.
      /// </summary>
      [Id("D0AB3F33-E8F5-4149-894A-7753DCB82E03")]
      [Category(SystemReportCategory.Keys.Miscellaneous)]
      [Feature(FeatureId.ReportWorkflowRoles)]
      WorkflowRole,

      [Id("AF570E4D-38A6-4DB8-B573-0D9572203609")]
      [Category(SystemReportCategory.Keys.Miscellaneous)]
      [Feature(FeatureId.ReportFolderRights)]
      FolderRights,

      [Id("57F8A28C-28B4-42D2-BE9D-A21B0C6C0563")]
      [Category(SystemReportCategory.Keys.Summary)]
      [Feature(FeatureId.ReportDetailResourceRateSummary)]
      DetailResourceRateSummary,

      /// <summary>
      /// This member carries a [WorkSchedule] marker, shared with WorkSchedule below, in addition
      /// to the three common attributes.
      /// </summary>
      [Id("A2348944-30D7-45D4-8E42-44E0F571B487")]
      [Category(SystemReportCategory.Keys.Miscellaneous)]
      [Feature(FeatureId.ReportWorkScheduleLibrary)]
      [WorkSchedule]
      WorkScheduleLibrary,

      /// <summary>
      /// This is the only member here marked [RateCard].
      /// </summary>
      [Id("AE4CF39C-928A-4CC7-AA3B-898B52CCB419")]
      [Category(SystemReportCategory.Keys.Rate)]
      [Feature(FeatureId.ReportRateCard)]
      [RateCard]
      RateCard,

      [Id("330BF74A-314C-40DB-8A4B-479EF2622542")]
      [Category(SystemReportCategory.Keys.Rate)]
      [Feature(FeatureId.ReportWorkSchedule)]
      [WorkSchedule]
      WorkSchedule,

      [Id("B05C56C6-34CE-4A59-B592-3AA49698ABCA")]
      [Category(SystemReportCategory.Keys.Miscellaneous)]
      [Feature(FeatureId.ReportTerminationLiability)]
      TerminationLiability,

      /// <summary>
      /// The name has no "Comparison" prefix, yet the Category attribute places it in Comparison.
      /// Category comes only from the attribute, never from the name.
      /// </summary>
      [Id("592FA057-AE9A-4504-895E-900598DEF73F")]
      [Category(SystemReportCategory.Keys.Comparison)]
      [Feature(FeatureId.ReportMultiProposalSummary)]
      MultiProposalSummary,

      [Id("F4FDA0C5-9D0B-47E1-8713-5EE77EA04891")]
      [Category(SystemReportCategory.Keys.Task)]
      [Feature(FeatureId.ReportTaskDetail)]
      TaskDetail,
      [Id("BEC87B1A-4346-41CC-963D-7D599D17FD24")]
      [Category(SystemReportCategory.Keys.Material)]
      [Feature(FeatureId.ReportMaterialDetail)]
      MaterialDetail,

      /// <summary>
      /// Resource keys use the member name as written, "TPEDetailCostBreakdown_Name", not the
      /// longer feature name ReportThreePointDetailCostBreakdown.
      /// </summary>
      [Id("97CCA0F0-6096-48A6-A85B-20B60498A33E")]
      [Category(SystemReportCategory.Keys.CostBreakdown)]
      [Feature(FeatureId.ReportThreePointDetailCostBreakdown)]
      TPEDetailCostBreakdown,

      [Id("DC21ED70-70BA-4563-BABB-3841D3F1534F")]
      [Category(SystemReportCategory.Keys.Rate)]
      [Feature(FeatureId.ReportDirectRateBuildUp)]
      [RateBand]
      DirectRateBuildUp,

      [Id("DBD3D6DF-D8E4-4E1C-AE32-F1C5CD476245")]
      [Category(SystemReportCategory.Keys.Task)]
      [Feature(FeatureId.ReportDetailCERDataSummary)]
      DetailCERDataSummary,

      [Id("D534F844-C4D1-4DB0-906E-DA3F869A81C5")]
      [Category(SystemReportCategory.Keys.CostBreakdown)]
      [Feature(FeatureId.ReportCurrencyBreakdown)]
      CurrencyBreakdown,

      [Id("EE6C4836-55DA-41E0-913A-2D8705E6814A")]
      [Category(SystemReportCategory.Keys.Miscellaneous)]
      [Feature(FeatureId.ReportTitleTable)]
      TitleTable,

      [Id("6F627913-74CC-41CE-8F33-1A1620678DA1")]
      [Category(SystemReportCategory.Keys.GovernmentFormats)]
      [Feature(FeatureId.ReportSectionB)]
      SectionB,

      [Id("AB21FB0F-F926-4C4E-9941-7AD2A2300663")]
      [Category(SystemReportCategory.Keys.Task)]
      [Feature(FeatureId.ReportProposalCERFactors)]
      ProposalCERFactors,

      [Id("C44F2F43-7E00-4BFE-91E7-010094724846")]
      [Category(SystemReportCategory.Keys.Comparison)]
      [Feature(FeatureId.ReportComparisonProposalRate)]
      ComparisonProposalRate,

      [Id("14E90A12-FBED-40EF-BCAC-5502F1C8B432")]
      [Category(SystemReportCategory.Keys.Comparison)]
      [Feature(FeatureId.ReportComparisonDirectRate)]
      ComparisonDirectRate,

      [Id("8C7860ED-BF5E-43FD-81AD-C01EC3A9E126")]
      [Category(SystemReportCategory.Keys.Comparison)]
      [Feature(FeatureId.ReportComparisonIndirectRate)]
      ComparisonIndirectRate,

      [Id("C34CB7D0-2AA4-43EA-B818-E72BFE1FD3C9")]
      [Category(SystemReportCategory.Keys.GovernmentFormats)]
      [Feature(FeatureId.ReportDOEForm4620)]
      DOEForm4620,

      [Id("5E81C006-87A5-41B3-963D-9CDDDE683CDE")]
      [Category(SystemReportCategory.Keys.ComparisonProject)]
      [Feature(FeatureId.ReportComparisonProjectCostBreakdown)]
      ComparisonProjectCostBreakdown,

      [Id("D312E0B2-0C08-40B2-99C0-3E4EBEEE2EAA")]
      [Category(SystemReportCategory.Keys.GovernmentFormats)]
      [Feature(FeatureId.ReportFWPForm)]
      FWPForm,

      /// <summary>
      /// This is the last member and has no trailing comma, so a member added after it needs one.
      /// Appending at the end keeps the numeric values of all existing members unchanged.
      /// </summary>
      [Id("34A9843B-9495-40C4-BB4C-583811A959C6")]
      [Category(SystemReportCategory.Keys.Miscellaneous)]
      [Feature(FeatureId.ReportBatchTableOfContents)]
      BatchTableOfContents
    }
    // ReSharper restore InconsistentNaming

    private SystemReport(EntityId id, Keys key, SystemReportCategory category) {
      // Constructor for one catalog entry. It is private, so instances exist only through the
      // static constructor and appear once each in Items.
      Id = id;
      // Key and Id both come from the same enum member, so for any report in Items they correspond
      // one to one.
      Key = key;
      // The resource keys come from the enum member's name as EnumDescriptor reports it. Renaming
      // a member requires renaming its "_Name" and "_Description" entries in ReportInfo as well.
      string reportAlias = EnumDescriptor.GetName(key);
      // Example: for the key BillOfMaterials the entries read are "BillOfMaterials_Name" and
      // "BillOfMaterials_Description". The casts assume each entry is a string; an entry of
      // another type throws here.
      Name = (string)ReportInfo.GetEntry(reportAlias + "_Name");
      // Both entries must exist for every key that passes the DataModel and category filters. This
      // constructor runs inside the static constructor, so an exception here surfaces as a
      // TypeInitializationException, and SystemReport stays unusable for the rest of the process.
      Description = (string)ReportInfo.GetEntry(reportAlias + "_Description");
      // The resolved category object is stored, not the key from the attribute. The category key
      // is reached through this object.
      Category = category;
    }

    #region Properties (3): Category, Description, Name

    /// <summary>
    /// Never null for any report in Items, because reports with no matching category are skipped
    /// during loading.
    /// </summary>
    public SystemReportCategory Category { get; }
    /// <summary>
    /// Set once from ReportInfo in the constructor. If GetEntry yields null, the cast to string
    /// succeeds and this property is null.
    /// </summary>
    public string Description { get; }
    /// <summary>
    /// Read from the "&lt;member&gt;_Name" entry. For example, BurdenRate reads "BurdenRate_Name".
    /// Like Description, it can be null if the entry yields null, because a null cast to string
    /// does not throw.
    /// </summary>
    public string Name { get; }

    #endregion Properties

    #region IKeyProvider<Keys> Members

    /// <summary>
    /// Matches the Guid in this key's Id attribute.
    /// </summary>
    public EntityId Id { get; }

    /// <summary>
    /// Set once in the constructor to the enum member whose attributes supplied Id and Category,
    /// and it never changes afterward.
    /// </summary>
    public Keys Key { get; }

    #endregion IKeyProvider<Keys> Members

    /// <summary>
    /// The catalog of enabled reports. It is filled once by the static constructor and shared by
    /// all callers.
    /// </summary>
    public static readonly SystemReportCollection Items = new SystemReportCollection();

    /// <summary>
    /// Static constructor that fills Items. A key is skipped, with no error, when
    /// DataModel.IsDefined rejects it or when its Category attribute names no entry in
    /// SystemReportCategory.Items. So Items can hold fewer reports than Keys has members, and
    /// callers that look up a report by key must be ready for it to be absent.
    /// </summary>
    static SystemReport() {
      // Reports are added in the order EnumDescriptor.GetValues returns the keys. Inserting a
      // member in the middle of Keys can therefore change the order of Items, even though every Id
      // stays the same.
      foreach(Keys key in EnumDescriptor.GetValues<Keys>()) {
        // Every member must carry an Id attribute, because .Value is read with no null check. The
        // Guid is read before the DataModel check, so even a disabled key without the attribute
        // fails here.
        Guid id = EnumDescriptor.GetAttribute<IdAttribute>(key).Value;
        // Reports that the data model does not enable are left out entirely rather than built and
        // hidden later.
        if(!DataModel.IsDefined(key)) { continue; }
        // The category is resolved by value through SystemReportCategory.Items. That collection's
        // static setup runs before this lookup, so it must not depend on SystemReport.Items in
        // turn, or it would see an empty collection.
        SystemReportCategory category = SystemReportCategory.Items.Find(EnumDescriptor.GetAttribute<CategoryAttribute>(key).Value);
        // An unknown category drops the report instead of throwing. A key whose category is
        // disabled or missing simply disappears from the catalog.
        if(category == null) { continue; }
        // The Guid becomes the report's EntityId. Ids must be unique across Keys, or two reports
        // would share one identity.
        Items.Add(new SystemReport((EntityId)id, key, category));
      }
    }
  }
}
