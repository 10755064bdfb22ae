/*
 * Holds the fixed sample values that the in-memory report loaders turn into model objects: one
 * proposal, ten breakdown nodes, eight resources, six tasks, one trip and a bidder custom field
 * with two values. Every member is a public static field, so every loader reads the same values
 * for the life of the process and nothing is rebuilt per call. Identifiers come from Guid.NewGuid
 * or EntityId.NextId in static initializers, so they change on each process start but match across
 * loaders within one run, which is what lets parent and proposal links line up. The breakdown
 * hierarchy itself is not stored here; the breakdown-structure loader wires parents to children
 * from these ids.
 */
using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    public static class Data
    {
        #region Proposal

        /// <summary>
        /// Shared proposal key: the breakdown-structure loader stamps it on every node and the
        /// proposal-list loader returns it as the only proposal id, so both agree within a run.
        /// </summary>
        public static Guid ProposalId = Guid.NewGuid();

        /// <summary>
        /// Name and version are what the proposal-list loader puts into its single ProposalInfo.
        /// </summary>
        public static String ProposalName = "DummyPrp";
        public static String ProposalVersion = "1";
        public static String ProposalDescription = "Dummy Prp Desc";
        /// <summary>
        /// The six task periods below use the same start, end and unit as this one, and the due
        /// date on the next line equals its end date.
        /// </summary>
        public static Period ProposalPeriod = new Period(new DateTime(2018, 1, 1), new DateTime(2020, 1, 1), TimeUnit.Year);
        public static DateTime ProposalDueDate = new DateTime(2020, 1, 1);
        public static byte ProposalDecimalPrecision = 2;
        public static String ProposalTaskLabel = "TASK";
        public static String ProposalPBSLabel = "WBS";
        public static byte ProposalTaskSortOrder = 1;
        public static byte ProposalPBSSortOrder = 1;
        public static String ProposalManager = "Proposal Manager";
        public static String ProposalBurdenRateTableName = "Burden Rates";
        public static String ProposalDirectRateTableName = "Direct Rates";

        public static String ProposalNumber = "Proposal Number";

        public static String ProposalRFQ = "Proposal RFQ";

        public static String ProposalTitleLine1 = "Proposal Title";
        public static String ProposalTitleLine2 = "Cost Volume";
        public static String CompanyName = "Company Name";
        public static byte ProposalDateType = 3;

        public static Int32 ProposalTextLink = 0;

        #endregion

        #region PBS

        /// <summary>
        /// Each breakdown block is an id, a dotted name, a description, a flag and in two cases a
        /// SOW; the dotted names match the parent links the breakdown loader sets, so 1.1.1 sits
        /// under 1.1, which sits under 1.
        /// </summary>
        public static Guid PBS1Id = Guid.NewGuid();

        public static String PBS1Name = "1";

        public static String PBS1description = "PBS 1 Description";

        /// <summary>
        /// The flag is true for 1.1.1, 1.1.2, 1.2, 1.2.2 and 2.1.1 and false for the rest, so it
        /// does not follow leaf status: 1.2 has children yet is true, while 1.2.1 is a leaf yet
        /// false.
        /// </summary>
        public static Boolean PBS1SupportsEstimates = false;

        /// <summary>
        /// SOW text is an HTML fragment with entity escapes such as &amp;quot;, split over two
        /// literals joined with +; only PBS1 and PBS111 have one, and the loader gives every other
        /// node a null SOW.
        /// </summary>
        public static String PBS1SOW = "<p><strong>Your Statement of Work (SOW) </strong>should specify in clear, understandable terms the work to be done in developing or producing the goods or services to be delivered or performed in the task. " +
                                       "The SOW is written to contain &quot;what is to be done&quot; in definitive and precise <strong>language and terminology</strong>. The purpose of a SOW is to detail the work requirements for a task that has deliverables and/or services performed.</p><p><br></p>";

        public static Guid PBS11Id = Guid.NewGuid();

        public static String PBS11Name = "1.1";

        public static String PBS11description = "PBS 1.1 Description";

        public static Boolean PBS11SupportsEstimates = false;

        public static Guid PBS111Id = Guid.NewGuid();

        public static String PBS111Name = "1.1.1";

        public static String PBS111description = "PBS 1.1.1 Description";

        public static Boolean PBS111SupportsEstimates = true;

        /// <summary>
        /// Same text as PBS1SOW except that the words language and terminology are not wrapped in
        /// strong tags.
        /// </summary>
        public static String PBS111SOW = "<p><strong>Your Statement of Work (SOW) </strong>should specify in clear, understandable terms the work to be done in developing or producing the goods or services to be delivered or performed in the task. " +
                                       "The SOW is written to contain &quot;what is to be done&quot; in definitive and precise language and terminology. The purpose of a SOW is to detail the work requirements for a task that has deliverables and/or services performed.</p><p><br></p>";

        public static Guid PBS112Id = Guid.NewGuid();

        public static String PBS112Name = "1.1.2";

        public static String PBS112description = "PBS 1.1.2 Description";

        public static Boolean PBS112SupportsEstimates = true;

        public static Guid PBS12Id = Guid.NewGuid();

        public static String PBS12Name = "1.2";

        public static String PBS12description = "PBS 1.2 Description";

        public static Boolean PBS12SupportsEstimates = true;

        public static Guid PBS121Id = Guid.NewGuid();

        public static String PBS121Name = "1.2.1";

        public static String PBS121description = "PBS 1.2.1 Description";

        public static Boolean PBS121SupportsEstimates = false;

        public static Guid PBS122Id = Guid.NewGuid();

        public static String PBS122Name = "1.2.2";

        public static String PBS122description = "PBS 1.2.2 Description";

        public static Boolean PBS122SupportsEstimates = true;

        /// <summary>
        /// Second top-level node; it has no SOW and a single chain below it, 2.1 then 2.1.1.
        /// </summary>
        public static Guid PBS2Id = Guid.NewGuid();

        public static String PBS2Name = "2";

        public static String PBS2description = "PBS 2 Description";

        public static Boolean PBS2SupportsEstimates = false;

        public static Guid PBS21Id = Guid.NewGuid();

        public static String PBS21Name = "2.1";

        public static String PBS21description = "PBS 2.1 Description";

        public static Boolean PBS21SupportsEstimates = false;

        public static Guid PBS211Id = Guid.NewGuid();

        public static String PBS211Name = "2.1.1";

        public static String PBS211description = "PBS 2.1.1 Description";

        public static Boolean PBS211SupportsEstimates = true;

        

        #endregion

        #region Resources

        /// <summary>
        /// R1 through R8 repeat one shape: alias id, name, description, rate type, type and class.
        /// All eight use Class1, and every one except R3 uses Hours and Labor.
        /// </summary>
        public static Guid R1AliasId = Guid.NewGuid();

        public static String R1Name = "Resource 1";

        public static String R1Description = "Resource 1 Description";

        public static String R1RateType = "Hours";

        public static String R1Type = "Labor";

        public static String R1Class = "Class1";

        public static Guid R2AliasId = Guid.NewGuid();

        public static String R2Name = "Resource 2";

        public static String R2Description = "Resource 2 Description";

        public static String R2RateType = "Hours";

        public static String R2Type = "Labor";

        public static String R2Class = "Class1";

        public static Guid R3AliasId = Guid.NewGuid();

        public static String R3Name = "Resource 3";

        public static String R3Description = "Resource 3 Description";

        /// <summary>
        /// R3 is the only resource with Units as rate type and TRAVEL, written in capitals, as
        /// type, so any case-sensitive comparison sees it exactly as written here.
        /// </summary>
        public static String R3RateType = "Units";

        public static String R3Type = "TRAVEL";

        public static String R3Class = "Class1";

        public static Guid R4AliasId = Guid.NewGuid();

        public static String R4Name = "Resource 4";

        public static String R4Description = "Resource 4 Description";

        public static String R4RateType = "Hours";

        public static String R4Type = "Labor";

        public static String R4Class = "Class1";

        public static Guid R5AliasId = Guid.NewGuid();

        public static String R5Name = "Resource 5";

        public static String R5Description = "Resource 5 Description";

        public static String R5RateType = "Hours";

        public static String R5Type = "Labor";

        public static String R5Class = "Class1";

        public static Guid R6AliasId = Guid.NewGuid();

        public static String R6Name = "Resource 6";

        public static String R6Description = "Resource 6 Description";

        public static String R6RateType = "Hours";

        public static String R6Type = "Labor";

        public static String R6Class = "Class1";

        public static Guid R7AliasId = Guid.NewGuid();

        public static String R7Name = "Resource 7";

        public static String R7Description = "Resource 7 Description";

        public static String R7RateType = "Hours";

        public static String R7Type = "Labor";

        public static String R7Class = "Class1";

        public static Guid R8AliasId = Guid.NewGuid();

        public static String R8Name = "Resource 8";

        public static String R8Description = "Resource 8 Description";

        public static String R8RateType = "Hours";

        public static String R8Type = "Labor";

        public static String R8Class = "Class1";

        #endregion

        #region Tasks

        /// <summary>
        /// Task ids come from EntityId.NextId instead of Guid.NewGuid; static initializers run in
        /// textual order, so T1Id through T6Id are requested in that order.
        /// </summary>
        public static EntityId T1Id = EntityId.NextId();

        public static String T1Name = "T1";

        public static String T1Description = "Description T1";

        /// <summary>
        /// Every task period repeats ProposalPeriod's start, end and unit, so all six tasks span
        /// the whole proposal.
        /// </summary>
        public static Period T1Period = new Period(new DateTime(2018, 1, 1), new DateTime(2020, 1, 1), TimeUnit.Year);

        public static EntityId T2Id = EntityId.NextId();

        public static String T2Name = "T2";

        public static String T2Description = "Description T2";

        public static Period T2Period = new Period(new DateTime(2018, 1, 1), new DateTime(2020, 1, 1), TimeUnit.Year);

        public static EntityId T3Id = EntityId.NextId();

        public static String T3Name = "T3";

        public static String T3Description = "Description T3";

        public static Period T3Period = new Period(new DateTime(2018, 1, 1), new DateTime(2020, 1, 1), TimeUnit.Year);

        public static EntityId T4Id = EntityId.NextId();

        public static String T4Name = "T4";

        public static String T4Description = "Description T4";

        public static Period T4Period = new Period(new DateTime(2018, 1, 1), new DateTime(2020, 1, 1), TimeUnit.Year);

        public static EntityId T5Id = EntityId.NextId();

        public static String T5Name = "T5";

        public static String T5Description = "Description T5";

        public static Period T5Period = new Period(new DateTime(2018, 1, 1), new DateTime(2020, 1, 1), TimeUnit.Year);

        public static EntityId T6Id = EntityId.NextId();

        public static String T6Name = "T6";

        public static String T6Description = "Description T6";

        public static Period T6Period = new Period(new DateTime(2018, 1, 1), new DateTime(2020, 1, 1), TimeUnit.Year);

        #endregion

        #region Travel

        /// <summary>
        /// One travel rate table and one trip to a single destination; of these, only TravelId is
        /// generated, and the rest are fixed strings.
        /// </summary>
        public static String TravelRateTableName = "Travel Rates";
        public static String TravelRateTableDescription = "Travel Rates Description";
        public static Guid TravelId = Guid.NewGuid();
        public static String TravelName = "Trip 1";
        public static String TravelDestinationName = "Headquarters";
        public static String TravelDestinationDescription = "Headquarters Description";

        #endregion

        #region Task Custom Fields

        /// <summary>
        /// Definition of a task custom field named BIDDER, followed by its two values; data type,
        /// position and sort order are kept as plain integers.
        /// </summary>
        public static Guid TCFBidderId = Guid.NewGuid();
        public static String TCFBidderName = "BIDDER";
        public static Int32 TCFBidderDataType = 0;
        public static Int32 TCFBidderPosition = 1;
        public static Boolean TCFBidderRequired = false;
        public static Int32 TCFBidderSortOrder = 0;

        //TCFBidder - Values
        public static Guid TCFBidderValue1Id = Guid.NewGuid();

        /// <summary>
        /// Each bidder value pairs a name with a description and its own per-run id, so the two
        /// values can be told apart only by id or by name.
        /// </summary>
        public static String TCFBidderValue1Name = "Bidder1";

        public static String TCFBidderValue1Description = "Bidder1 Description";

        public static Guid TCFBidderValue2Id = Guid.NewGuid();

        public static String TCFBidderValue2Name = "Bidder2";

        public static String TCFBidderValue2Description = "Bidder2 Description";
        #endregion
    }
}
