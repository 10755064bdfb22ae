/*
 * Converts between the persisted data records and the proposal domain's snapshot objects. Values
 * travel two ways: as JSON text through Newtonsoft.Json with the shared SerializerSettings, or as
 * binary blobs through BinaryFormatter, which on reading is limited by a binder to an allowed set
 * of types. The Map overloads copy snapshot fields onto an existing record in place, storing enums
 * as bytes and rate lists as binary blobs. Most of the overloads that return bool skip the copy
 * and return false when the record and snapshot compare equal. GetProposal runs the other way,
 * rebuilding a domain Proposal from a stored record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public static partial class DataHelper
    {
        #region Serialization Methods

        #region Get JSON Data

        /// <summary>
        /// Rebuilds the domain object in two steps: the record is first turned into a
        /// ProposalSnapshot by GetSnapshot, then the Proposal factory builds the aggregate from it,
        /// so the domain object never reads the record directly.
        /// </summary>
        public static Proposal GetProposal(ProposalData dto)
        {
            var snapshot = GetSnapshot(dto);

            return Proposal.Factory.CreateFrom(snapshot);
        }

        #endregion

        #region Conversion Methods
        
        /// <summary>
        /// A null input returns null rather than the JSON literal "null" that Json.NET would
        /// produce, so a missing value is stored as a null column instead of a four-character
        /// string.
        /// </summary>
        public static string SerializeDataToJSON(object data)
        {
            if (data == null)
            {
                return null;
            }

            // Uses the same SerializerSettings as both DeserializeJSONToData overloads, so text
            // written here can be read back by them.
            var serialized = JsonConvert.SerializeObject(data, SerializerSettings);

            return serialized;
        }

        /// <summary>
        /// Extension method on the stored text; a null column gives default(T), meaning null for
        /// reference types and the zero value for value types, and the deserializer is never
        /// called.
        /// </summary>
        public static T DeserializeJSONToData<T>(this string storedData)
        {
            if (storedData == null)
            {
                return default(T);
            }

            var deserialized = JsonConvert.DeserializeObject<T>(storedData, SerializerSettings);

            return deserialized;
        }

        /// <summary>
        /// Byte-array variant of the JSON reader, for JSON held in a binary column; null input
        /// gives default(T) just as the string overload does.
        /// </summary>
        public static T DeserializeJSONToData<T>(byte[] storedData)
        {
            if (storedData == null)
            {
                return default(T);
            }

            // StreamReader decodes as UTF-8 unless a byte-order mark says otherwise, so the bytes
            // must hold JSON text in that form, not a BinaryFormatter blob from
            // SerializeCustomData.
            var serialized = new StreamReader(new MemoryStream(storedData)).ReadToEnd();

            var deserialized = JsonConvert.DeserializeObject<T>(serialized, SerializerSettings);

            return deserialized;
        }

        /// <summary>
        /// Produces the binary blobs stored in the Rates, Rates2, Rates3 and AccountingHours
        /// columns; null input gives null bytes, while an empty array still gives a non-null blob.
        /// </summary>
        public static byte[] SerializeCustomData(object[] data)
        {
            if (data == null)
            {
                return null;
            }

            var bf = new BinaryFormatter();
            using (var ms = new MemoryStream())
            {
                // The runtime array type is what gets written, not object[]: a RateSnapshot[]
                // passed in through array covariance is stored as RateSnapshot[], and this is what
                // lets the (T[]) cast in DeserializeCustomData succeed.
                bf.Serialize(ms, data);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Reverses SerializeCustomData; T must be the element type that was stored, or the cast
        /// throws InvalidCastException, and null bytes give a null array.
        /// </summary>
        public static T[] DeserializeCustomData<T>(byte[] storedData)
        {
            if (storedData == null)
            {
                return null;
            }

            // The binder is keyed to T's assembly, so only types from that assembly, strings, and
            // qualifying value types can be resolved while the stream is read.
            var bf = new BinaryFormatter { Binder = new CustomDataBinder(typeof(T).Assembly) };
            using (var ms = new MemoryStream(storedData))
            {
                // A blob that names a rejected type makes the binder throw a
                // SerializationException here, before any array is returned.
                var data = (T[])bf.Deserialize(ms);

                return data;
            }
        }

        /// <summary>
        /// Resolves each type name the formatter asks about and allows only an approved set: array
        /// types judged by their element type, types defined in the given assembly, string, and
        /// value types whose generic arguments also pass these rules.
        /// </summary>
        private sealed class CustomDataBinder : SerializationBinder
        {
            private readonly Assembly _allowedAssembly;

            public CustomDataBinder(Assembly allowedAssembly)
            {
                _allowedAssembly = allowedAssembly;
            }

            public override Type BindToType(string assemblyName, string typeName)
            {
                // Rebuilds the assembly-qualified name and loads it with throwOnError set, so an
                // unknown or unloadable type fails with an exception instead of resolving to null.
                var type = Type.GetType(typeName + ", " + assemblyName, true);
                if (IsAllowed(type))
                {
                    return type;
                }

                throw new SerializationException("Type is not allowed in custom data: " + typeName);
            }

            /// <summary>
            /// Recursive check. For example, KeyValuePair&lt;Guid, string&gt; is a generic value
            /// type whose arguments Guid (a value type) and string both pass, so it is allowed.
            /// List&lt;int&gt; is a reference type from a different assembly, so it is refused.
            /// </summary>
            private bool IsAllowed(Type type)
            {
                // Arrays are judged by their element type, so RateSnapshot[][] reduces to
                // RateSnapshot and passes only if that type lives in the allowed assembly.
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }

                if (type.Assembly == _allowedAssembly || type == typeof(string))
                {
                    return true;
                }

                // Non-generic value types such as int, decimal, DateTime or Guid pass outright.
                // Generic value types such as Nullable<int> pass only when every type argument
                // passes too.
                return type.IsValueType && (!type.IsGenericType || type.GetGenericArguments().All(IsAllowed));
            }
        }
        #endregion

        #region Mapping Methods

        /// <summary>
        /// Library record mappers copy only the identity, owning proposal and last-sync time. They
        /// return true when fields were written, or false when object.Equals finds the two
        /// arguments equal.
        /// </summary>
        public static bool Map(AccountingCalendarLibraryData dto, AccountingCalendarLibrarySnapshot snapshot)
        {
            // object.Equals returns true when both arguments are null, when they are the same
            // reference, or when dto.Equals(snapshot) says so; only in that case does the method
            // skip writing. A null dto with a non-null snapshot gets past this check and then
            // fails on the first assignment.
            if (object.Equals(dto, snapshot))
                return false;

            dto.Id = snapshot.Id;
            dto.ProposalId = snapshot.ProposalId;
            dto.LastSync = snapshot.LastSync;

            return true;
        }

        public static bool Map(CurveLibraryData dto, CurveLibrarySnapshot snapshot)
        {
            if (Equals(dto, snapshot))
                return false;

            dto.Id = snapshot.Id;
            dto.ProposalId = snapshot.ProposalId;
            dto.LastSync = snapshot.LastSync;

            return true;
        }

        public static bool Map(IndirectPoolLibraryData dto, IndirectPoolLibrarySnapshot snapshot)
        {
            if (Equals(dto, snapshot))
                return false;

            dto.Id = snapshot.Id;
            dto.ProposalId = snapshot.ProposalId;
            dto.LastSync = snapshot.LastSync;

            return true;
        }

        public static bool Map(RateBandLibraryData dto, RateBandLibrarySnapshot snapshot)
        {
            if (Equals(dto, snapshot))
                return false;

            dto.Id = snapshot.Id;
            dto.ProposalId = snapshot.ProposalId;
            dto.LastSync = snapshot.LastSync;

            return true;
        }

        public static bool Map(ResourceFieldLibraryData dto, ResourceFieldLibrarySnapshot snapshot)
        {
            if (Equals(dto, snapshot))
                return false;

            dto.Id = snapshot.Id;
            dto.ProposalId = snapshot.ProposalId;
            dto.LastSync = snapshot.LastSync;

            return true;
        }

        public static bool Map(ResourceLibraryData dto, ResourceLibrarySnapshot snapshot)
        {
            if (Equals(dto, snapshot))
                return false;

            dto.Id = snapshot.Id;
            dto.ProposalId = snapshot.ProposalId;
            dto.LastSync = snapshot.LastSync;

            return true;
        }

        public static bool Map(TravelExpenseDefinitionLibraryData dto, TravelExpenseLibrarySnapshot snapshot)
        {
            if (Equals(dto, snapshot))
                return false;

            dto.Id = snapshot.Id;
            dto.ProposalId = snapshot.ProposalId;
            dto.LastSync = snapshot.LastSync;

            return true;
        }

        public static bool Map(DestinationLibraryData dto, DestinationLibrarySnapshot snapshot)
        {
            if (Equals(dto, snapshot))
                return false;

            dto.Id = snapshot.Id;
            dto.ProposalId = snapshot.ProposalId;
            dto.LastSync = snapshot.LastSync;

            return true;
        }
                
        /// <summary>
        /// Copies the calendar's names onto the record and packs its accounting hours into a binary
        /// blob. Reading the blob back needs DeserializeCustomData with the same element type.
        /// </summary>
        public static bool Map(this AccountingCalendarData dto, AccountingCalendarSnapshot snapshot)
        {
            if (Equals(dto, snapshot))
                return false;

            dto.Id = snapshot.Id;

            dto.Name = snapshot.Name;
            dto.Description = snapshot.Description;

            // ToArray gives a fresh array; its runtime element type is the one recorded in the
            // blob, and AccountingHours must not be null or ToArray throws.
            dto.AccountingHours = SerializeCustomData(snapshot.AccountingHours.ToArray());

            return true;
        }

        /// <summary>
        /// Curve weights go to JSON text rather than a binary blob, so they are read back with
        /// DeserializeJSONToData, not DeserializeCustomData.
        /// </summary>
        public static bool Map(CurveData dto, CurveSnapshot snapshot)
        {
            if (Equals(dto, snapshot))
                return false;

            dto.Id = snapshot.Id;

            dto.Name = snapshot.Name;
            dto.Description = snapshot.Description;

            // Enum-to-byte casts keep only the low eight bits, so enum values must fall within
            // 0–255 to come back unchanged.
            dto.Type = (byte)snapshot.Type;

            // If snapshot.Weights is null, SerializeDataToJSON returns null and the column is
            // cleared.
            dto.WeightValues = SerializeDataToJSON(snapshot.Weights);

            return true;
        }

        public static bool Map(this IndirectPoolData dto, IndirectPoolSnapshot snapshot)
        {
            if (Equals(dto, snapshot))
                return false;

            dto.Id = snapshot.Id;

            dto.Name = snapshot.Name;
            dto.Description = snapshot.Description;

            return true;
        }
        
        public static bool Map(RateBandData dto, RateBandSnapshot snapshot)
        {
            if (Equals(dto, snapshot))
                return false;

            dto.Id = snapshot.Id;

            dto.Name = snapshot.Name;
            dto.Description = snapshot.Description;

            dto.InputType = snapshot.InputType;
            return true;
        }

        public static bool Map(this ResourceFieldData dto, ResourceFieldSnapshot snapshot)
        {
            if (Equals(dto, snapshot))
                return false;

            dto.Id = snapshot.Id;

            dto.Name = snapshot.Name;

            dto.DataType = snapshot.DataType;
            dto.Position = snapshot.Position;

            return true;
        }

        public static bool Map(this ResourceFieldValueData dto, ResourceFieldValueSnapshot snapshot)
        {
            if (Equals(dto, snapshot))
                return false;

            dto.Id = snapshot.Id;

            dto.Name = snapshot.Name;
            dto.Description = snapshot.Description;

            return true;
        }

        public static bool Map(this ResourceData dto, ResourceSnapshot snapshot)
        {
            if (Equals(dto, snapshot))
                return false;

            dto.Id = snapshot.Id;

            dto.Name = snapshot.Name;
            dto.Description = snapshot.Description;

            dto.Type = snapshot.Type;
            dto.Class = snapshot.Class;
            dto.InputType = snapshot.InputType;
            
            return true;
        }

        public static bool Map(TravelExpenseDefinitionData dto, TravelExpenseDefinitionSnapshot snapshot)
        {
            if (Equals(dto, snapshot))
                return false;

            dto.Id = snapshot.Id;
            dto.Name = snapshot.Name;
            dto.Position = snapshot.Position;
            dto.Type = (byte) snapshot.Type;
            dto.DefaultQuantityFormula = (byte)snapshot.DefaultQuantityFormula;

            return true;
        }

        public static bool Map(DestinationData dto, DestinationSnapshot snapshot)
        {
            if (Equals(dto, snapshot))
                return false;

            dto.Id = snapshot.Id;
            
            dto.Name = snapshot.Name;
            dto.Description = snapshot.Description;

            return true;
        }
        
        /// <summary>
        /// Table-level mapper; each element row is written separately by the overload that takes
        /// the element snapshot and this table's Id.
        /// </summary>
        public static bool Map(DirectRateTableData dto,DirectRateTableSnapshot snapshot)
        {
            if (Equals(dto, snapshot))
                return false;

            dto.Id = snapshot.Id;
            dto.ProposalId = snapshot.ProposalId;
            dto.Name = snapshot.Name;
            dto.Description = snapshot.Description;
            // IndirectRateTable is required here: a null reference throws NullReferenceException.
            // RateBandTable on the next line is optional, and a missing one leaves the foreign key
            // null.
            dto.IndirectRateTableId = snapshot.IndirectRateTable.Id;
            dto.RateBandTableId = snapshot.RateBandTable?.Id;
            dto.Conflicted = snapshot.IsConflicted;
            dto.LastSync = snapshot.LastSync;

            return true;
        }

        /// <summary>
        /// The owning table's key comes in as a parameter because the element snapshot does not
        /// carry it; the caller passes the Id it used for the table record.
        /// </summary>
        public static bool Map(DirectRateTableElementData dto, DirectRateTableSnapshot.DirectRateElementSnapshot snapshot, Guid directRateTableId)
        {
            if (Equals(dto, snapshot))
                return false;

            dto.DirectRateTableId = directRateTableId;
            // Resource.Id is nullable and .Value throws InvalidOperationException when it has no
            // value, so every element must point to a saved resource.
            dto.ResourceId = snapshot.Resource.Id.Value;
            dto.IndirectPoolId = snapshot.IndirectPool.Id;
            dto.RateBandId = snapshot.RateBand.Id;
            dto.AccountingCalendarId = snapshot.AccountingCalendar.Id;
            dto.DefaultRate = snapshot.RateInfo.DefaultRate;
            dto.BTLPosition = snapshot.BTLPosition;
            // Only the rate list goes into the blob; DefaultRate is kept in its own column, so the
            // pair together restores RateInfo.
            dto.Rates = SerializeCustomData(snapshot.RateInfo.Rates.ToArray());

            return true;
        }

        /// <summary>
        /// Ties a default resource-field value to one resource inside one rate table; the resource
        /// and table keys come in as parameters and the snapshot gives only the field definition
        /// and value ids.
        /// </summary>
        public static bool Map(DefaultResourceFieldInfoData dto, ResourceIdentitySnapshot.ResourceFieldSnapshot snapshot, Guid resourceId, Guid directRateTableId)
        {
            if (Equals(dto, snapshot))
                return false;

            dto.ResourceId = resourceId;
            dto.DirectRateTableId = directRateTableId;
            dto.ResourceFieldId = snapshot.Definition;
            dto.ResourceFieldValueId = snapshot.Value;

            return true;
        }
        
        public static bool Map(IndirectRateTableData dto,IndirectRateTableSnapshot snapshot)
        {
            if (Equals(dto, snapshot))
                return false;

            dto.Id = snapshot.Id;
            dto.ProposalId = snapshot.ProposalId;
            dto.Name = snapshot.Name;
            dto.Description = snapshot.Description;
            dto.AlgorithmData = snapshot.AlgorithmData;
            dto.TotalPriceElementName = snapshot.TotalPriceElementName;
            dto.Timescale = snapshot.Timescale;

            dto.AssetTable = snapshot.AssetTable;

            dto.IsOverride = snapshot.IsOverride;

            return true;
        }

        /// <summary>
        /// Stores only the link between table and pool; the pool's rates are written separately by
        /// the IndirectRateInfoData overload.
        /// </summary>
        public static bool Map(IndirectRateTableElementData dto, IndirectRateTableSnapshot.IndirectRateTableElementSnapshot snapshot, Guid indirectRateTableId)
        {
            if (Equals(dto, snapshot))
                return false;

            dto.IndirectRateTableId = indirectRateTableId;
            // IndirectPool.Id must have a value, or .Value throws InvalidOperationException.
            dto.IndirectPoolId = snapshot.IndirectPool.Id.Value;

            return true;
        }

        /// <summary>
        /// Unlike the other bool overloads, this one checks only for a null dto and does not
        /// compare it with the data. A null snapshots list throws on ToArray, while an empty list
        /// still stores a non-null, empty-array blob.
        /// </summary>
        public static bool Map(IndirectRateInfoData dto,IList<RateSnapshot> snapshots, Guid indirectPoolId, Guid indirectRateTableId, string indirectElement)
        {
            if (dto == null)
                return false;

            dto.IndirectPoolId = indirectPoolId;
            dto.IndirectRateTableId = indirectRateTableId;
            dto.IndirectElement = indirectElement;
            // The blob holds RateSnapshot items, so reading it back uses
            // DeserializeCustomData<RateSnapshot>.
            dto.Rates = SerializeCustomData(snapshots.ToArray());

            return true;
        }

        public static bool Map(RateBandTableData dto, RateBandTableSnapshot snapshot)
        {
            if (Equals(dto, snapshot))
                return false;

            dto.Id = snapshot.Id;
            dto.ProposalId = snapshot.ProposalId;
            dto.Name = snapshot.Name;
            dto.Description = snapshot.Description;

            dto.IsOverride = snapshot.IsOverride;

            return true;
        }

        /// <summary>
        /// Same layout as the direct-rate element: parent key from the caller, band key from the
        /// snapshot, and the default rate stored apart from the blob of rates.
        /// </summary>
        public static bool Map(RateBandTableElementData dto, RateBandTableSnapshot.RateBandTableElementSnapshot snapshot, Guid rateBandTableId)
        {
            if (Equals(dto, snapshot))
                return false;

            dto.RateBandTableId = rateBandTableId;
            // RateBand.Id must have a value, or .Value throws InvalidOperationException.
            dto.RateBandId = snapshot.RateBand.Id.Value;
            dto.BandType = snapshot.BandType;
            dto.DefaultRate = snapshot.RateInfo.DefaultRate;
            dto.Rates = SerializeCustomData(snapshot.RateInfo.Rates.ToArray());

            return true;
        }

        /// <summary>
        /// Copies the table's weekly and monthly rental-car settings unchanged; they are not
        /// checked here against DaysPerWeek or DaysPerMonth.
        /// </summary>
        public static bool Map(TravelRateTableData dto, TravelRateTableSnapshot snapshot)
        {
            if (Equals(dto, snapshot))
                return false;

            dto.Id = snapshot.Id;
            dto.ProposalId = snapshot.ProposalId;
            dto.Name = snapshot.Name;
            dto.Description = snapshot.Description;
            dto.EnableWeeklyRentalCarRate = snapshot.EnableWeeklyRentalCarRate;
            dto.EnableWeeklyRentalCarQuantity = snapshot.EnableWeeklyRentalCarQuantity;
            dto.DaysPerWeek = snapshot.DaysPerWeek;
            dto.EnableMonthlyRentalCarRate = snapshot.EnableMonthlyRentalCarRate;
            dto.EnableMonthlyRentalCarQuantity = snapshot.EnableMonthlyRentalCarQuantity;
            dto.DaysPerMonth = snapshot.DaysPerMonth;
            dto.Conflicted = snapshot.IsConflicted;
            // Timescale is narrowed to a byte like the other enums, so its values must stay within
            // 0–255.
            dto.Timescale = (byte)snapshot.Timescale;

            dto.LastSync = snapshot.LastSync;

            return true;
        }

        /// <summary>
        /// Both Destination.Id and Resource.Id must have values, since .Value throws
        /// InvalidOperationException on an empty nullable.
        /// </summary>
        public static bool Map(TravelRateTableElementData dto, TravelRateTableSnapshot.DestinationElementSnapshot snapshot, Guid travelRateTableId)
        {
            if (Equals(dto, snapshot))
                return false;

            dto.TravelRateTableId = travelRateTableId;
            dto.DestinationId = snapshot.Destination.Id.Value;
            dto.ResourceId = snapshot.Resource.Id.Value;
            dto.Comment = snapshot.Comment;

            return true;
        }

        public static bool Map(DefaultTravelResourceFieldInfoData dto, ResourceIdentitySnapshot.ResourceFieldSnapshot snapshot, Guid destinationId, Guid travelRateTableId)
        {
            if (Equals(dto, snapshot))
                return false;

            dto.DestinationId = destinationId;
            dto.TravelRateTableId = travelRateTableId;
            dto.ResourceFieldId = snapshot.Definition;
            dto.ResourceFieldValueId = snapshot.Value;

            return true;
        }

        /// <summary>
        /// Each expense row holds three independent rate sets. Each set is a default-rate column
        /// plus a serialized rate blob (Rates, Rates2, Rates3), and each has its own override flag.
        /// </summary>
        public static bool Map(TravelRateTableElementExpenseData dto, TravelRateTableSnapshot.TravelElementExpenseSnapshot snapshot, Guid destinationId, Guid travelRateTableId)
        {
            if (Equals(dto, snapshot))
                return false;

            dto.DestinationId = destinationId;
            dto.TravelRateTableId = travelRateTableId;
            dto.TravelExpenseDefinitionId = snapshot.ExpenseId;
            dto.IsDefaultRateOverride = snapshot.IsDefaultRateOverride;
            dto.IsDefaultRate2Override = snapshot.IsDefaultRate2Override;
            dto.IsDefaultRate3Override = snapshot.IsDefaultRate3Override;
            // RateInfo, RateInfo2 and RateInfo3 must all be present, with non-null Rates lists, or
            // the dereference or ToArray throws.
            dto.DefaultRate = snapshot.RateInfo.DefaultRate;
            dto.Rates = SerializeCustomData(snapshot.RateInfo.Rates.ToArray());
            dto.DefaultRate2 = snapshot.RateInfo2.DefaultRate;
            dto.Rates2 = SerializeCustomData(snapshot.RateInfo2.Rates.ToArray());
            dto.DefaultRate3 = snapshot.RateInfo3.DefaultRate;
            dto.Rates3 = SerializeCustomData(snapshot.RateInfo3.Rates.ToArray());
            dto.ResourceId = snapshot.Resource.Id;

            return true;
        }

        /// <summary>
        /// Identifies the row by destination, rate table and expense definition, all three passed
        /// in by the caller.
        /// </summary>
        public static bool Map(DefaultTravelExpenseResourceFieldInfoData dto, ResourceIdentitySnapshot.ResourceFieldSnapshot snapshot, Guid destinationId, Guid travelRateTableId, Guid travelExpenseDefinitionId)
        {
            if (Equals(dto, snapshot))
                return false;

            dto.DestinationId = destinationId;
            dto.TravelRateTableId = travelRateTableId;
            dto.TravelExpenseDefinitionId = travelExpenseDefinitionId;
            dto.ResourceFieldId = snapshot.Definition;
            dto.ResourceFieldValueId = snapshot.Value;

            return true;
        }

        /// <summary>
        /// Proposal-level mappers return nothing and overwrite every listed field each time, with
        /// no equality check, so a call always counts as a change.
        /// </summary>
        public static void Map(ProposalData dto, ProposalSnapshot snapshot)
        {
            dto.Id = snapshot.Id;
            dto.Name = snapshot.Name;
            dto.Description = snapshot.Description;

            dto.Version = snapshot.Version;

            dto.Duration = snapshot.Duration;
            dto.StartDate = snapshot.StartDate;
            dto.EndDate = snapshot.EndDate;
            dto.DueDate = snapshot.DueDate;

            dto.IsLocked = snapshot.IsLocked;

            // The four enum settings are stored as bytes, so each must have a value in 0–255.
            dto.Timescale = (byte)snapshot.Timescale;
            dto.FiscalStartMonth = (byte)snapshot.FiscalStartMonth;
            dto.FiscalYearDefinition = (byte)snapshot.FiscalYearDefinition;
            dto.DateType = (byte)snapshot.DateType;
        }
        
        /// <summary>
        /// The snapshot's Proposal member is the owning proposal's key, which becomes
        /// ProposalDataId.
        /// </summary>
        public static void Map(ProposalGeneralInfoData dto, ProposalGeneralInfoSnapshot snapshot)
        {
            dto.Id = snapshot.Id;
            dto.ProposalDataId = snapshot.Proposal;
            dto.PBSName = snapshot.PBSName;
            dto.PBSSortOrder = (byte)snapshot.PBSSortOrder;
            dto.ResourceDecimalPrecision = snapshot.ResourceDecimalPrecision;
            dto.BusinessUnit = snapshot.BusinessUnit;
            dto.CustomerRFQ = snapshot.CustomerRFQ;
            dto.Manager = snapshot.Manager;
            dto.Number = snapshot.Number;
            dto.Status = (byte)snapshot.Status;
            dto.TargetPrice = snapshot.TargetPrice;
            dto.TaskIdLabel = snapshot.TaskIdName;
            dto.TaskIdSortType = (byte)snapshot.TaskIdSortType;
            dto.TextLinkType = (byte)snapshot.TextLinkType;
            dto.AccountingCalendarId = snapshot.AccountingCalendar;
            dto.DefaultAccountHours = snapshot.DefaultAccountHours;
            dto.EquivalentHeadDecimalPrecision = snapshot.EquivalentHeadDecimalPrecision;
            dto.FeeBase = (byte)snapshot.FeeBase;
            dto.ProfitFee = snapshot.ProfitFee;
            dto.ContractType = (byte)snapshot.ContractType;

            // ReportSettings is stored as JSON text. A null value clears the column because
            // SerializeDataToJSON returns null for null.
            dto.ReportSettings = SerializeDataToJSON(snapshot.ReportSettings);
        }

        /// <summary>
        /// Extension form of the travel-info mapper; it copies the per-diem percentages exactly as
        /// given and does not check their range.
        /// </summary>
        public static void Map(this ProposalTravelInfoData dto, ProposalTravelInfoSnapshot snapshot)
        {
            dto.Id = snapshot.Id;
            dto.ProposalDataId = snapshot.Proposal;
            dto.PeoplePerCar = snapshot.PeoplePerCar;
            dto.MiscQtyFormula = (byte)snapshot.MiscQtyFormula;
            dto.PerDiemSingleDayPercent = snapshot.PerDiemSingleDayPercent;
            dto.PerDiemFirstDayPercent = snapshot.PerDiemFirstDayPercent;
            dto.PerDiemLastDayPercent = snapshot.PerDiemLastDayPercent;
        }

        public static void Map(ProposalNotesData dto, ProposalNotesSnapshot snapshot)
        {
            dto.Id = snapshot.Id;
            dto.ProposalDataId = snapshot.Proposal;
            dto.Notes = snapshot.Notes;
        }

        public static void Map(this ProposalTextData dto, ProposalTextSnapshot snapshot)
        {
            dto.Id = snapshot.Id;
            dto.ProposalDataId = snapshot.Proposal;
            dto.Content = snapshot.Content;
        }

        /// <summary>
        /// Templates reuse the proposal record. Only identity, name and description are written,
        /// and IsTemplate is set to true so the record is marked as a template whatever it held
        /// before.
        /// </summary>
        public static void Map(ProposalData dto, ProposalTemplateSnapshot snapshot)
        {
            dto.Id = snapshot.Id;
            dto.Name = snapshot.Name;
            dto.Description = snapshot.Description;
            dto.IsTemplate = true;
        }
        
        public static void Map(ProposalIntegrationInfoData dto, ProposalIntegrationInfoSnapshot snapshot)
        {
            dto.Id = snapshot.Id;
            dto.ProposalDataId = snapshot.Proposal;
            dto.DataServer = snapshot.DataServer;
        }

        /// <summary>
        /// The scalar fields are set before MergeValues runs, and it receives the same record and
        /// snapshot pair.
        /// </summary>
        public static void Map(LocalResourceCustomFieldData dto, LocalResourceCustomFieldSnapshot snapshot)
        {
            dto.Id = snapshot.Id;
            dto.ProposalDataId = snapshot.Proposal;

            dto.Name = snapshot.Name;
            dto.SortOrder = (byte)snapshot.SortOrder;
            dto.Position = snapshot.Position;
            
            // Called last, after the field's own id, owner and ordering are on the record.
            MergeValues(dto, snapshot);
        }

        /// <summary>
        /// Writes the definition's scalar settings, then passes the same pair to MergeListValues
        /// for the list values.
        /// </summary>
        public static void Map(TaskCustomFieldDefinitionData dto, TaskCustomFieldDefinitionSnapshot snapshot)
        {
            dto.Id = snapshot.Id;
            dto.ProposalDataId = snapshot.Proposal;
            dto.Name = snapshot.Name;
            dto.DataType = (byte)snapshot.DataType;
            dto.SortOrder = (byte)snapshot.SortOrder;
            dto.Position = snapshot.Position;
            dto.Required = snapshot.Required;
            
            MergeListValues(dto, snapshot);
        }

        /// <summary>
        /// Called for each list value; parameters are named target and source here, but the copy
        /// follows the same in-place pattern as the dto overloads.
        /// </summary>
        public static void Map(TaskCustomFieldDefinitionListValueData target, TaskCustomFieldDefinitionListValueSnapshot source)
        {
            target.Id = source.Id;
            target.Name = source.Name;
            target.Description = source.Description;
        }

        /// <summary>
        /// The snapshot's Task member is the owning task's key, stored as TaskDataId; Type is
        /// narrowed to a byte.
        /// </summary>
        public static void Map(TaskContentData target, TaskContentSnapshot source)
        {
            target.Id = source.Id;
            target.TaskDataId = source.Task;
            target.Type = (byte)source.Type;
            target.Size = source.Size;
        }

        /// <summary>
        /// Same as the task-content mapper, and also records the attachment's file name.
        /// </summary>
        public static void Map(TaskAttachmentContentData target, TaskAttachmentContentSnapshot source)
        {
            target.Id = source.Id;
            target.TaskDataId = source.Task;
            target.Type = (byte)source.Type;
            target.FileName = source.FileName;
            target.Size = source.Size;
        }
        #endregion

        #endregion
    }
}
