/*
 * Defines the request objects that a client sends to the data server and that run there against an
 * IServerContext; most forward one call to context.DataProvider and keep what it returns. A
 * request travels as the command's runtime type followed by whatever WriteParameters writes. Read
 * rebuilds an instance without running a constructor, ReadParameters restores the fields, and
 * Execute then runs on the server. WriteResponse sends back an error flag, the error, the
 * modification lists and, only when there was no error, the command's own result. Each
 * ReadParameters must read its fields in exactly the order its WriteParameters wrote them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using VALNOTEC.Core;
using VALNOTEC.Core.IO;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Client;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Data.Core
{
	/// <summary>
	/// Implements serialization and deserialization of commands.
	/// </summary>
	internal abstract partial class ServerCommand
	{
		#region GetCurrentTable<TEntity>

		/// <summary>
		/// Asks the provider for the id of the current table of entity type TEntity. It sends no
		/// parameters of its own, and its nullable Result is written and read as a nullable value,
		/// so the reply can say that there is no id.
		/// </summary>
		internal sealed class GetCurrentTable<TEntity> : ServerCommand
		{
			public EntityId? Result;

			internal override void WriteResult(DataUnitWriter writer)
			{
				writer.Write(Result);
			}

			internal override void ReadResult(DataUnitReader reader)
			{
				reader.Read(out Result);
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.GetCurrentTableId<TEntity>();
			}
		}

		#endregion

		#region CanChangeWorkScheduleTableAlgorithm

		/// <summary>
		/// Represents a CanChangeWorkScheduleTableAlgorithm command.
		/// </summary>
		internal sealed class CanChangeWorkScheduleTableAlgorithm :
			EntityFunction<BooleanValue>
		{
			/// <summary>
			/// The work schedule table id becomes the base entity id, so EntityFunction serializes
			/// it and Execute sees it as entityId. No extra fields are needed.
			/// </summary>
			public CanChangeWorkScheduleTableAlgorithm(EntityId workScheduleTableId) : base(workScheduleTableId)
			{
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.CanChangeWorkScheduleTableAlgorithm(entityId);
			}
		}

		#endregion

		#region GetRateModifierUsageInfo

		/// <summary>
		/// Usage check for one rate modifier. The work schedule id is the base entity id; the table
		/// id, the modifier number and an optional proposal id travel as extra parameters. The
		/// result is the ObjectUsageAreaInfo container that ObjectUsageFunction declares.
		/// </summary>
		internal sealed class RateModifier_UsageInfo :
			ObjectUsageFunction
		{
			#region RateModifier_UsageInfo()

			public RateModifier_UsageInfo(EntityId workScheduleId, EntityId workScheduleTableId,
				short rateModifier, EntityId? proposalId) : base(workScheduleId)
			{
				this.workScheduleTableId = workScheduleTableId;
				this.rateModifier = rateModifier;
				this.proposalId = proposalId;
			}

			#endregion

			/// <summary>
			/// Writes, after the base entity id, the table, the modifier and then the proposal, and
			/// ReadParameters reads them in that same order. A new field must go to the same
			/// position in both methods.
			/// </summary>
			internal override void WriteParameters(DataUnitWriter writer)
			{
				base.WriteParameters(writer);
				writer.Write(workScheduleTableId);
				writer.Write(rateModifier);
				writer.Write(proposalId);
			}

			internal override void ReadParameters(DataUnitReader reader)
			{
				base.ReadParameters(reader);
				reader.Read(out workScheduleTableId);
				reader.Read(out rateModifier);
				reader.Read(out proposalId);
			}

			public override void Execute(IServerContext context)
			{
				// EntityId here is the work schedule id that the constructor passed to the base
				// class.
				Result = context.DataProvider.RateModifier_UsageInfo(EntityId, workScheduleTableId,
					rateModifier, proposalId);
			}

			private EntityId workScheduleTableId;
			private short rateModifier;
			private EntityId? proposalId;
		}

		#endregion

		#region GetProposalRateCardContent

		/// <summary>
		/// Loads the rate card content of one proposal; the proposal id is the only parameter, sent
		/// by EntityFunction.
		/// </summary>
		internal sealed class GetProposalRateCardContent :
			EntityFunction<ProposalRateCardContent>
		{
			public GetProposalRateCardContent(EntityId proposalId) : base(proposalId)
			{
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.GetProposalRateCardContent(entityId);
			}
		}

		#endregion

		#region Workflow log

			#region GetWorkflowLogEntries

			/// <summary>
			/// Loads a proposal's workflow log as a container of DataRecord2 records, through the
			/// provider method GetWorkflowLogDataSet.
			/// </summary>
			internal sealed class GetWorkflowLogEntries :
				EntityFunction<DataContainer<DataRecord2<WorkflowLogData>>>
			{
				public GetWorkflowLogEntries(EntityId proposalId) : base(proposalId)
				{
				}

				public override void Execute(IServerContext context)
				{
					Result = context.DataProvider.GetWorkflowLogDataSet(entityId);
				}
			}

			#endregion

			#region AnyWorkflowLogEntries

			/// <summary>
			/// Yes/no check on a proposal id, returned as a BooleanValue.
			/// </summary>
			internal sealed class AnyWorkflowLogEntries :
				EntityFunction<BooleanValue>
			{
				public AnyWorkflowLogEntries(EntityId proposalId) : base(proposalId)
				{
				}

				public override void Execute(IServerContext context)
				{
					Result = context.DataProvider.AnyWorkflowLogEntries(entityId);
				}
			}

			#endregion

			#region AnyWorkflowLogEntriesForRole

			/// <summary>
			/// Same kind of check as AnyWorkflowLogEntries, but a role id takes the place of the
			/// proposal id as the base entity id.
			/// </summary>
			internal sealed class AnyWorkflowLogEntriesForRole :
				EntityFunction<BooleanValue>
			{
				public AnyWorkflowLogEntriesForRole(EntityId roleId) : base(roleId)
				{
				}

				public override void Execute(IServerContext context)
				{
					Result = context.DataProvider.AnyWorkflowLogEntriesForRole(entityId);
				}
			}

			#endregion

		#endregion

		#region Travel commands

			#region GetTravelRateTableOnTimephasedInfo

			/// <summary>
			/// Usage check on a travel rate table that sends only the table id. Its Type,
			/// CheckUsage, comes from ObjectUsageFunction.
			/// </summary>
			internal sealed class TravelRateTable_OnTimephasedInfo :
				ObjectUsageFunction
			{
				public TravelRateTable_OnTimephasedInfo(EntityId id) : base(id)
				{
				}

				public override void Execute(IServerContext context)
				{
					Result = context.DataProvider.TravelRateTable_OnTimephased(EntityId);
				}
			}

			#endregion

			#region HasTimescaledTravelRateOverrides

			/// <summary>
			/// Yes/no check on a travel rate table id, returned as a BooleanValue.
			/// </summary>
			internal sealed class HasTimescaledTravelRateOverrides :
				EntityFunction<BooleanValue>
			{
				public HasTimescaledTravelRateOverrides(EntityId tableId) : base(tableId)
				{
				}

				public override void Execute(IServerContext context)
				{
					Result = context.DataProvider.HasTimescaledTravelRateOverrides(entityId);
				}
			}

			#endregion

			#region HasTimescaledTravelExpenseRateOverrides

			/// <summary>
			/// Narrows the override check on a travel rate table, which is the base entity id, to
			/// one expense id and one rate type.
			/// </summary>
			internal sealed class HasTimescaledTravelExpenseRateOverrides :
				EntityFunction<BooleanValue>
			{
				public HasTimescaledTravelExpenseRateOverrides(EntityId tableId, EntityId expenseId,
					TravelRateType rateType) : base(tableId)
				{
					this.expenseId = expenseId;
					this.rateType = rateType;
				}

				public override void Execute(IServerContext context)
				{
					Result = context.DataProvider.HasTimescaledTravelExpenseRateOverrides(entityId,
						expenseId, rateType);
				}

				/// <summary>
				/// rateType goes through DataUnitSerializer rather than a writer overload.
				/// ReadParameters uses the matching DataUnitSerializer.Read at the same position,
				/// after the expense id.
				/// </summary>
				internal override void WriteParameters(DataUnitWriter writer)
				{
					base.WriteParameters(writer);
					writer.Write(expenseId);
					DataUnitSerializer.Write(writer, rateType);
				}

				internal override void ReadParameters(DataUnitReader reader)
				{
					base.ReadParameters(reader);
					reader.Read(out expenseId);
					DataUnitSerializer.Read(reader, out rateType);
				}

				private EntityId expenseId;
				private TravelRateType rateType;
			}

			#endregion

			#region GetTravelRateTableElementUsageInfo

			/// <summary>
			/// Both the expense id and the new currency id are nullable and are written as nullable
			/// values, so either may be absent when the check is sent.
			/// </summary>
			internal sealed class TravelRateTableElement_CanSetCurrencyUsageInfo :
				ObjectUsageFunction
			{
				private EntityId? expenseId;
				private EntityId? newCurrencyId;

				public TravelRateTableElement_CanSetCurrencyUsageInfo(EntityId id, EntityId? expenseId,
					EntityId? newCurrencyId) : base(id)
				{
					this.expenseId = expenseId;
					this.newCurrencyId = newCurrencyId;
				}

				public override void Execute(IServerContext context)
				{
					Result = context.DataProvider.TravelRateTableElement_CanSetCurrencyUsageInfo(
						EntityId, expenseId, newCurrencyId);
				}

				internal override void WriteParameters(DataUnitWriter writer)
				{
					base.WriteParameters(writer);
					writer.Write(expenseId);
					writer.Write(newCurrencyId);
				}

				internal override void ReadParameters(DataUnitReader reader)
				{
					base.ReadParameters(reader);
					reader.Read(out expenseId);
					reader.Read(out newCurrencyId);
				}
			}

			#endregion

		#endregion

		#region FindMaterialsInfo

		/// <summary>
		/// Material search over a mix of name, id, cost source category, cost source name and
		/// revision, and base unit cost. Every criterion can be null, and the provider receives the
		/// fields as they stand after construction and transport.
		/// </summary>
		internal sealed class FindMaterialsInfo :
			ServerFunction<DataContainer<FindMaterialData>>
		{
			private string name;
			private EntityId? materialId;
			private MaterialCostSourceType? category;
			private string costSourceName;
			private string costSourceRev;
			private double? baseUnitCost;

			internal FindMaterialsInfo(
				string materialName,
				EntityId? materialId,
				MaterialCostSourceType? category,
				string costSourceName,
				string costSourceRevision,
				double? baseUnitCost)
			{
				// Text criteria are upper-cased with string.ToUpper on the constructing side,
				// before they are sent. A null or empty value leaves the field null: "steel" is
				// sent as "STEEL", and "" is sent as null.
				if( !string.IsNullOrEmpty(materialName) )
				{
					name = materialName.ToUpper();
				}

				this.materialId = materialId;
				this.category = category;

				if( !string.IsNullOrEmpty(costSourceName) )
				{
					this.costSourceName = costSourceName.ToUpper();
				}

				if( !string.IsNullOrEmpty(costSourceRevision) )
				{
					costSourceRev = costSourceRevision.ToUpper();
				}

				this.baseUnitCost = baseUnitCost;
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.FindMaterial(name, materialId, category, costSourceName,
					costSourceRev, baseUnitCost);
			}

			internal override void WriteParameters(DataUnitWriter writer)
			{
				base.WriteParameters(writer);
				writer.Write(name);
				writer.Write(materialId);
				// The nullable enum is narrowed to byte? for the wire, so its underlying values
				// must fit in a byte. A null category stays null.
				writer.Write((byte?)category);
				writer.Write(costSourceName);
				writer.Write(costSourceRev);
				writer.Write(baseUnitCost);
			}

			internal override void ReadParameters(DataUnitReader reader)
			{
				base.ReadParameters(reader);
				reader.Read(out name);
				reader.Read(out materialId);

				// Read into a local byte? first, because the field has the enum type while the
				// stream holds a byte. The cast then restores the enum, with null staying null.
				byte? cat;
				reader.Read(out cat);
				category = (MaterialCostSourceType?)cat;

				reader.Read(out costSourceName);
				reader.Read(out costSourceRev);
				reader.Read(out baseUnitCost);
			}
		}

		#endregion

		#region Custom data commands

		#region CustomDataCommand

		/// <summary>
		/// Base for commands on named custom data blobs. It writes an optional user id ahead of
		/// each subclass's own parameters, and Execute passes that id to the provider as is, null
		/// included.
		/// </summary>
		internal abstract class CustomDataCommand : ServerCommand
		{
			protected CustomDataCommand(EntityId? userId)
			{
				this.userId = userId;
			}

			internal override void WriteParameters(DataUnitWriter writer)
			{
				base.WriteParameters(writer);
				writer.Write(userId);
			}

			internal override void ReadParameters(DataUnitReader reader)
			{
				base.ReadParameters(reader);
				reader.Read(out userId);
			}

			protected EntityId? userId;
		}

		#endregion

		#region CustomDataAction

		/// <summary>
		/// Custom data commands that return nothing. The result writer and reader are sealed as
		/// empty, so their responses carry no result bytes after the modification lists.
		/// </summary>
		internal abstract class CustomDataAction : CustomDataCommand
		{
			protected CustomDataAction(EntityId? userId) : base(userId)
			{
			}

			internal sealed override void WriteResult(DataUnitWriter writer)
			{
			}

			internal sealed override void ReadResult(DataUnitReader reader)
			{
			}
		}

		#endregion

		#region GetCustomDataList

		/// <summary>
		/// Returns the names the provider lists for a user and a name prefix.
		/// </summary>
		internal sealed class GetCustomDataList :
			CustomDataCommand
		{
			public GetCustomDataList(EntityId? userId, string prefix) : base(userId)
			{
				this.prefix = prefix;
			}

			internal override void WriteParameters(DataUnitWriter writer)
			{
				base.WriteParameters(writer);
				writer.Write(prefix);
			}

			internal override void ReadParameters(DataUnitReader reader)
			{
				base.ReadParameters(reader);
				reader.Read(out prefix);
			}

			/// <summary>
			/// Copies the provider's sequence into a DequeBuffer and turns it into an array only
			/// when it produced at least one name. With no names, the names field stays null, so
			/// Result is null rather than an empty array.
			/// </summary>
			public override void Execute(IServerContext context)
			{
				DequeBuffer<string> list;

				list = new DequeBuffer<string>();

				foreach( string name in context.DataProvider.GetCustomDataList(userId, prefix) )
				{
					list.Add(name);
				}

				if( list.Count > 0 )
				{
					names = list.ToArray();
				}
			}

			/// <summary>
			/// The whole array, null included, is the result payload. ReadResult fills names on the
			/// receiving side, and Result then exposes it.
			/// </summary>
			internal override void WriteResult(DataUnitWriter writer)
			{
				writer.Write(names);
			}

			internal override void ReadResult(DataUnitReader reader)
			{
				reader.Read(out names);
			}

			public string[] Result
			{
				get { return names; }
			}

			private string prefix;

			private string[] names;
		}

		#endregion

		#region GetCustomData

		/// <summary>
		/// Fetches one custom data blob by user and name. The bytes come back through WriteResult
		/// and ReadResult and are exposed as Result.
		/// </summary>
		internal sealed class GetCustomData :
			CustomDataCommand
		{
			public GetCustomData(EntityId? userId, string name) : base(userId)
			{
				this.name = name;
			}

			public override void Execute(IServerContext context)
			{
				data = context.DataProvider.GetCustomData(userId, name);
			}

			internal override void WriteParameters(DataUnitWriter writer)
			{
				base.WriteParameters(writer);
				writer.Write(name);
			}

			internal override void ReadParameters(DataUnitReader reader)
			{
				base.ReadParameters(reader);
				reader.Read(out name);
			}

			internal override void WriteResult(DataUnitWriter writer)
			{
				// The cast to IList<byte> picks the list overload of DataUnitWriter.Write for the
				// byte array; ReadResult reads it back into data.
				writer.Write((IList<byte>)data);
			}

			internal override void ReadResult(DataUnitReader reader)
			{
				reader.Read(out data);
			}

			public byte[] Result
			{
				get { return data; }
			}

			private string name;
			private byte[] data;
		}

		#endregion

		#region SaveCustomData

		/// <summary>
		/// Stores a byte blob under a user and a name. As a CustomDataAction it returns no result,
		/// only the response frame with the error flag and modification lists.
		/// </summary>
		internal sealed class SaveCustomData :
			CustomDataAction
		{
			public SaveCustomData(EntityId? userId, string name, byte[] data) : base(userId)
			{
				this.name = name;
				this.data = data;
			}

			internal override void WriteParameters(DataUnitWriter writer)
			{
				base.WriteParameters(writer);
				writer.Write(name);
				// The blob is written after the name through the IList<byte> overload, and
				// ReadParameters reads the two back in the same order.
				writer.Write((IList<byte>)data);
			}

			internal override void ReadParameters(DataUnitReader reader)
			{
				base.ReadParameters(reader);
				reader.Read(out name);
				reader.Read(out data);
			}

			public override void Execute(IServerContext context)
			{
				context.DataProvider.SetCustomData(userId, name, data);
			}

			private string name;
			private byte[] data;
		}

		#endregion

		#region DeleteCustomData

		/// <summary>
		/// Removes custom data for a user by prefix. The prefix goes to the provider exactly as it
		/// was sent.
		/// </summary>
		internal sealed class DeleteCustomData :
			CustomDataAction
		{
			public DeleteCustomData(EntityId? userId, string prefix) : base(userId)
			{
				this.prefix = prefix;
			}

			internal override void WriteParameters(DataUnitWriter writer)
			{
				base.WriteParameters(writer);
				writer.Write(prefix);
			}

			internal override void ReadParameters(DataUnitReader reader)
			{
				base.ReadParameters(reader);
				reader.Read(out prefix);
			}

			public override void Execute(IServerContext context)
			{
				context.DataProvider.DeleteCustomData(userId, prefix);
			}

			private string prefix;
		}

		#endregion

		#endregion

		#region GetChangeLogEntries commands

		/// <summary>
		/// Loads change log entries that match a filter. The filter is the only parameter after the
		/// base ones and is serialized through DataUnitSerializer.
		/// </summary>
		internal sealed class GetChangeLogEntries : ServerFunction<DataContainer<DataRecord<ChangeLogEntryData>>>
		{
			public GetChangeLogEntries(ChangeLogEntryFilterData filter)
			{
				this.filter = filter;
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.GetChangeLog(filter);
			}

			internal override void WriteParameters(DataUnitWriter writer)
			{
				base.WriteParameters(writer);
				DataUnitSerializer.Write(writer, filter);
			}

			internal override void ReadParameters(DataUnitReader reader)
			{
				base.ReadParameters(reader);
				DataUnitSerializer.Read(reader, out filter);
			}

			private ChangeLogEntryFilterData filter;
		}

		#endregion

		#region GetProposalMateriallContent

		/// <summary>
		/// Loads the material content of one proposal; the proposal id is the base entity id.
		/// </summary>
		internal sealed class GetProposalMaterialContent :
			EntityFunction<ProposalMaterialContent>
		{
			public GetProposalMaterialContent(EntityId proposalId) : base(proposalId)
			{
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.GetProposalMaterialContent(entityId);
			}
		}

		#endregion

		#region Report settings commands

		/// <summary>
		/// Shared base for loading and saving per-user report settings. The base writer sends the
		/// report id and the user id. Data travels only one way: back as the result in
		/// GetReportSettings, and out as a parameter in SaveReportSettings.
		/// </summary>
		internal abstract class ReportSettingsCommand : ServerCommand
		{
			public EntityId ReportId;
			public EntityId UserId;
			public string Data;

			internal override void WriteParameters(DataUnitWriter writer)
			{
				base.WriteParameters(writer);
				writer.Write(ReportId);
				writer.Write(UserId);
			}

			internal override void ReadParameters(DataUnitReader reader)
			{
				base.ReadParameters(reader);
				reader.Read(out ReportId);
				reader.Read(out UserId);
			}
		}

		/// <summary>
		/// Data is not part of the request. Execute fills it on the server, and it is the only
		/// result payload.
		/// </summary>
		internal sealed class GetReportSettings : ReportSettingsCommand
		{
			#region De-serialization

			internal override void WriteResult(DataUnitWriter writer)
			{
				writer.Write(Data);
			}

			internal override void ReadResult(DataUnitReader reader)
			{
				reader.Read(out Data);
			}

			#endregion

			#region Execution

			public override void Execute(IServerContext context)
			{
				Data = context.DataProvider.GetReportSettings(ReportId, UserId);
			}

			#endregion
		}

		/// <summary>
		/// Sends Data after the two ids and returns no result, so its result overrides write and
		/// read nothing.
		/// </summary>
		internal sealed class SaveReportSettings : ReportSettingsCommand
		{
			#region De-serialization

			internal override void WriteParameters(DataUnitWriter writer)
			{
				base.WriteParameters(writer);
				writer.Write(Data);
			}

			internal override void ReadParameters(DataUnitReader reader)
			{
				base.ReadParameters(reader);
				reader.Read(out Data);
			}

			internal override void WriteResult(DataUnitWriter writer)
			{
			}

			internal override void ReadResult(DataUnitReader reader)
			{
			}

			#endregion

			#region Execution

			public override void Execute(IServerContext context)
			{
				context.DataProvider.SaveReportSettings(ReportId, UserId, Data);
			}

			#endregion
		}

		#endregion

		#region ObjectUsageTable

		/// <summary>
		/// Base of the usage checks: the result is a container of ObjectUsageAreaInfo, and the
		/// action Type is CheckUsage instead of the default Other.
		/// </summary>
		internal abstract class ObjectUsageFunction :
			EntityFunction<DataContainer<ObjectUsageAreaInfo>>
		{
			public override DataServerActionType Type
			{
				get { return DataServerActionType.CheckUsage; }
			}

			protected ObjectUsageFunction(EntityId id) : base(id)
			{
			}
		}

		/// <summary>
		/// Generic usage check that calls context.UsageInfoProvider instead of the data provider.
		/// It passes a component type and an optional proposal id along with the entity id.
		/// </summary>
		internal sealed class GetObjectUsageInfo :
			ObjectUsageFunction
		{
			#region Constructors

			internal GetObjectUsageInfo(CoreComponentType type, EntityId id, EntityId? proposalId)
				: base(id)
			{
				entityType = type;
				this.proposalId = proposalId;
			}

			#endregion

			#region Execution

			public override void Execute(IServerContext context)
			{
				Result = context.UsageInfoProvider.GetUsageInfo(entityType, entityId, proposalId);
			}

			#endregion

			#region De-serialization

			internal override void WriteParameters(DataUnitWriter writer)
			{
				base.WriteParameters(writer);
				// The component type is written after the base entity id through
				// DataUnitSerializer, then the nullable proposal id follows. ReadParameters
				// follows the same order.
				DataUnitSerializer.Write(writer, entityType);
				writer.Write(proposalId);
			}

			internal override void ReadParameters(DataUnitReader reader)
			{
				base.ReadParameters(reader);
				DataUnitSerializer.Read(reader, out entityType);
				reader.Read(out proposalId);
			}

			#endregion

			#region Implementation

			private CoreComponentType entityType;
			private EntityId? proposalId;

			#endregion
		}

		#endregion

		#region EntityAction

		/// <summary>
		/// Base for commands on one entity that return nothing. It writes the entity id after
		/// ServerAction's own parameters.
		/// </summary>
		internal abstract class EntityAction : ServerAction
		{
			protected EntityAction(EntityId entityId)
			{
				this.entityId = entityId;
			}

			internal override void WriteParameters(DataUnitWriter writer)
			{
				base.WriteParameters(writer);
				writer.Write(entityId);
			}

			internal override void ReadParameters(DataUnitReader reader)
			{
				base.ReadParameters(reader);
				reader.Read(out entityId);
			}

			protected EntityId entityId;
		}

		#endregion

		#region EntityFunction<TResult>

		/// <summary>
		/// Base for commands on one entity that return a data unit. The entity id is written after
		/// ServerFunction's parameters. Subclasses read it through the protected entityId field or
		/// through the EntityId property, which return the same value.
		/// </summary>
		internal abstract class EntityFunction<TResult> :
			ServerFunction<TResult>
			where TResult: IDataUnit
		{
			#region Constructors

			protected EntityFunction(EntityId entityId)
			{
				this.entityId = entityId;
			}

			#endregion

			#region Properties

			internal EntityId EntityId
			{
				get
				{
					return entityId;
				}
			}

			#endregion

			#region De-serialization

			internal override void WriteParameters(DataUnitWriter writer)
			{
				base.WriteParameters(writer);
				writer.Write(entityId);
			}

			internal override void ReadParameters(DataUnitReader reader)
			{
				base.ReadParameters(reader);
				reader.Read(out entityId);
			}

			#endregion

			#region Implementation

			protected EntityId entityId;

			#endregion
		}

		#endregion

		#region EntityDataFunction<TData>

		/// <summary>
		/// Adds a set of data flags after the entity id, and subclasses pass these flags to the
		/// provider together with the id.
		/// </summary>
		internal abstract class EntityDataFunction<TData> : EntityFunction<TData>
			where TData : IDataUnit
		{
			#region Implementation

			protected EntityDataFunction(EntityId entityId, CoreDataFlags dataFlags)
				: base(entityId)
			{
				this.dataFlags = dataFlags;
			}

			#endregion

			#region De-serialization

			internal override void WriteParameters(DataUnitWriter writer)
			{
				base.WriteParameters(writer);
				// The flags go out as an int cast and come back through DataUnitSerializer into a
				// DataFlagSet, so both sides depend on this integer form.
				writer.Write((int)dataFlags);
			}

			internal override void ReadParameters(DataUnitReader reader)
			{
				base.ReadParameters(reader);
				DataUnitSerializer.Read(reader, out dataFlags);
			}

			#endregion

			#region Implementation

			protected DataFlagSet dataFlags;

			#endregion
		}

		#endregion

		#region GetEntityDataSet<TEntity, TData>

		/// <summary>
		/// Loads the TEntity records that the provider returns for an optional parent id and a set
		/// of data flags, as a container of DataRecord&lt;TData&gt;. Its Type is LoadData.
		/// </summary>
		internal sealed class GetEntityDataSet<TEntity, TData> :
			ServerFunction<DataContainer<DataRecord<TData>>>
			where TEntity: BusinessEntity
			where TData : CoreEntityData
		{
			#region Constructors

			public GetEntityDataSet(Optional<EntityId> parentId, CoreDataFlags dataFlags)
			{
				this.parentId = parentId;
				this.dataFlags = dataFlags;
			}

			#endregion

			#region Properties

			public override DataServerActionType Type
			{
				get { return DataServerActionType.LoadData; }
			}

			#endregion

			#region Execution

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.GetEntityDataSet<TEntity, TData>
					(parentId, dataFlags);
			}

			#endregion

			#region De-serialization

			internal override void WriteParameters(DataUnitWriter writer)
			{
				base.WriteParameters(writer);
				// Optional<EntityId> is sent as a nullable EntityId: no value becomes null.
				writer.Write(parentId.HasValue ? (EntityId?)parentId.Value : null);
				writer.Write((int)dataFlags);
			}

			internal override void ReadParameters(DataUnitReader reader)
			{
				base.ReadParameters(reader);
				// A null value leaves parentId untouched. Because Read creates the command without
				// a constructor, the field then keeps the default value of Optional<EntityId>.
				EntityId? p;
				p = reader.ReadNGuid();
				if( p != null )
				{
					parentId = p.Value;
				}
				DataUnitSerializer.Read(reader, out dataFlags);
			}

			#endregion

			#region Implementation

			private Optional<EntityId> parentId;
			private DataFlagSet dataFlags;

			#endregion
		}

		#endregion

		#region GetEntityMultiDataSet<TEntity, TData>

		internal sealed partial class GetEntityMultiDataSet<TEntity, TData> :
			ServerCommand
			where TEntity: BusinessEntity
			where TData : CoreEntityData
		{
			#region Constructors

			/// <summary>
			/// Keeps the caller's id set by reference; that set is enumerated when the request is
			/// written.
			/// </summary>
			internal GetEntityMultiDataSet(SetBuffer<EntityId> idSet, CoreDataFlags flags)
			{
				this.idSet = idSet;
				dataFlags = flags;
			}

			#endregion

			#region Properties

			/// <summary>
			/// True, so this load is not dropped behind a data-modifying command, as
			/// IsDataVersionSensitive describes.
			/// </summary>
			public override bool IsDataVersionSensitive
			{
				get
				{
					return true;
				}
			}

			public override DataServerActionType Type
			{
				get
				{
					return DataServerActionType.LoadData;
				}
			}

			#endregion

			#region Execution

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.
					GetEntityMultiDataSet<TEntity, TData>(idSet, dataFlags);
			}

			#endregion

			#region De-serialization

			/// <summary>
			/// The layout is the flags, then the id count, then each id. The count has to come
			/// before the ids so the reader knows how many to read; for three ids the stream holds
			/// the flags, 3, and the three ids.
			/// </summary>
			internal override void WriteParameters(DataUnitWriter writer)
			{
				base.WriteParameters(writer);
				writer.Write((int)dataFlags);
				writer.Write(idSet.Count);
				foreach( EntityId id in idSet )
				{
					writer.Write(id);
				}
			}

			internal override void ReadParameters(DataUnitReader reader)
			{
				int count;
				base.ReadParameters(reader);
				DataUnitSerializer.Read(reader, out dataFlags);
				count = reader.ReadInt32();
				// The reading side builds a new SetBuffer with capacity count and fills it one id
				// at a time.
				idSet = new SetBuffer<EntityId>(count);
				for( int i = 0; i < count; i++ )
				{
					idSet.Add(reader.ReadGuid());
				}
			}

			#endregion

			#region Implementation

			private SetBuffer<EntityId> idSet;
			private DataFlagSet dataFlags;

			/// <summary>
			/// Public for serialization purpose only.
			/// </summary>
			public DataRecord2<TData>[] Result;

			#endregion
		}

		#endregion
		

		#region GetEntityRootDataSet<TEntity, TData>

		/// <summary>
		/// Loads TData records for a root id and a set of flags, as DataRecord3 items.
		/// </summary>
		internal sealed class GetEntityRootDataSet<TEntity, TData> :
			EntityDataFunction<DataContainer<DataRecord3<TData>>>
			where TEntity: BusinessEntity
			where TData : CoreEntityData
		{
			public GetEntityRootDataSet(EntityId rootId, CoreDataFlags flags) : base(rootId, flags)
			{
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.GetEntityRootDataSet<TEntity, TData>(entityId, dataFlags);
			}
		}

		#endregion

		#region GetEntityData<TEntity, TData>

		/// <summary>
		/// Loads the TData of one TEntity instance by id, with the given data flags.
		/// </summary>
		internal sealed class GetEntityData<TEntity, TData> :
			EntityDataFunction<TData>
			where TEntity: BusinessEntity
			where TData : CoreEntityData
		{
			public GetEntityData(EntityId id, CoreDataFlags flags) : base(id, flags)
			{
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.GetEntityData<TEntity, TData>(entityId, dataFlags);
			}
		}

		#endregion

		#region GetEntityParentId<TEntity>

		/// <summary>
		/// Returns the parent id of a TEntity instance. The result type EntityId is itself the data
		/// unit, as the constraint on EntityFunction requires.
		/// </summary>
		internal sealed class GetEntityParentId<TEntity> :
			EntityFunction<EntityId>
		{
			public GetEntityParentId(EntityId id) : base(id)
			{
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.GetEntityParentId<TEntity>(entityId);
			}
		}

		#endregion

		#region GetEntityInfo<TEntity, TData>

		/// <summary>
		/// Loads one TEntity instance as a DataRecord2 of TData, with the given data flags.
		/// </summary>
		internal sealed class GetEntityInfo<TEntity, TData> :
			EntityDataFunction<DataRecord2<TData>>
			where TEntity : BusinessEntity
			where TData : CoreEntityData
		{
			public GetEntityInfo(EntityId id, CoreDataFlags flags) : base(id, flags)
			{
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.GetEntityInfo<TEntity, TData>(entityId, dataFlags);
			}
		}

		#endregion

		#region ChangeAlgorithm

		/// <summary>
		/// Sends an algorithm id and an int correspondence array, both written whole and read back
		/// in that order, and returns the provider's yes/no answer.
		/// </summary>
		internal class CanChangeAlgorithmRateModifiers :
			ServerFunction<BooleanValue>
		{
			private EntityId algorithmId;
			private int[] correspondence;

			public CanChangeAlgorithmRateModifiers(EntityId algorithmId, int[] correspondence)
			{
				this.algorithmId = algorithmId;
				this.correspondence = correspondence;
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.CanChangeAlgorithmRateModifiers(algorithmId, correspondence);
			}

			internal override void WriteParameters(DataUnitWriter writer)
			{
				base.WriteParameters(writer);
				writer.Write(algorithmId);
				writer.Write(correspondence);
			}

			internal override void ReadParameters(DataUnitReader reader)
			{
				base.ReadParameters(reader);
				reader.Read(out algorithmId);
				reader.Read(out correspondence);
			}
		}

		/// <summary>
		/// Changes an algorithm by applying a modification instead of calling the data provider
		/// directly. It returns the AlgorithmChangeResult left in the change info.
		/// </summary>
		internal class ChangeAlgorithm :
			ServerFunction<AlgorithmChangeResult>
		{
			private EntityId libraryId;
			private AlgorithmChangeInfo info;

			public ChangeAlgorithm(EntityId libraryId, AlgorithmChangeInfo info)
			{
				this.libraryId = libraryId;
				this.info = info;
			}

			internal override void WriteParameters(DataUnitWriter writer)
			{
				base.WriteParameters(writer);
				writer.Write(libraryId);
				DataUnitSerializer.Write(writer, info);
			}

			internal override void ReadParameters(DataUnitReader reader)
			{
				base.ReadParameters(reader);
				reader.Read(out libraryId);
				DataUnitSerializer.Read(reader, out info);
			}

			public override bool IsDataVersionSensitive
			{
				get
				{
					return false;
				}
			}

			public override bool IsReentrant
			{
				get
				{
					// use the library id as a =owner id= for modifications
					return true;
				}
			}

			public override void Execute(IServerContext context)
			{
				ModificationList modifications = new ModificationList();

				// The change is queued under the library id and applied through the same context
				// method that ApplyModifications uses.
				modifications.Add(new Modification.ChangeAlgorithm(info), libraryId);
				context.ApplyModifications(modifications);
				// info.result is read only after ApplyModifications returns, so it holds whatever
				// applying the change left there.
				Result = info.result;
				info.result = null; // do not propagate the result to other clients
			}
		}

		#endregion

		#region GetBandRateTableOnCheckInInfo

		/// <summary>
		/// Usage check on a band rate element. It sends an optional proposal id and then a currency
		/// id after the element id, and ReadParameters follows that order.
		/// </summary>
		internal sealed class BandRateElement_CurrencyUsageInfo :
			ObjectUsageFunction
		{
			private EntityId? proposalId;
			private EntityId currencyId;

			public BandRateElement_CurrencyUsageInfo(EntityId id, EntityId? proposalId, EntityId currencyId) : base(id)
			{
				this.proposalId = proposalId;
				this.currencyId = currencyId;
			}

			internal override void WriteParameters(DataUnitWriter writer)
			{
				base.WriteParameters(writer);
				writer.Write(proposalId);
				writer.Write(currencyId);
			}

			internal override void ReadParameters(DataUnitReader reader)
			{
				base.ReadParameters(reader);
				reader.Read(out proposalId);
				reader.Read(out currencyId);
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.BandRateTableElement_CurrencyUsageInfo(EntityId, proposalId, currencyId);
			}
		}

		#endregion

		#region GetWorkScheduleRateExpenseTableElement_CanSetCostTypeUsageInfo

		/// <summary>
		/// Usage check on a band rate table element that sends only the element id.
		/// </summary>
		internal sealed class BandRateTableElement_CanSetCostTypeUsageInfo : ObjectUsageFunction
		{
			public BandRateTableElement_CanSetCostTypeUsageInfo(EntityId id) : base(id)
			{
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.BandRateTableElement_CanSetCostTypeUsageInfo(EntityId);
			}
		}

		#endregion

		#region GetResourceRateBandRateTableElement_CanSwitchFromHoursUsageInfo

		/// <summary>
		/// Usage check on a band rate table element that sends only the element id.
		/// </summary>
		internal sealed class BandRateTableElement_CanSwitchFromHoursUsageInfo :
			ObjectUsageFunction
		{
			public BandRateTableElement_CanSwitchFromHoursUsageInfo(EntityId id) : base(id)
			{
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.BandRateTableElement_CanSwitchFromHoursUsageInfo(EntityId);
			}
		}

		#endregion

		#region BandRateTableElement_IsValidInOVerrideTable

		/// <summary>
		/// Asks whether a rate band entry is valid in an override table for an add, update or
		/// delete. The table id is the base entity id, followed by the band id, the rate type and
		/// an optional currency id.
		/// </summary>
		internal sealed class BandRateTableElement_IsValidInOVerrideTable : EntityFunction<BooleanValue>
		{
			/// <summary>
			/// The explicit values matter because the operation is stored, sent and handed to the
			/// provider as a raw byte. For example, Update reaches the provider as 1.
			/// </summary>
			public enum Operation : byte
			{
				Add = 0,
				Update = 1,
				Delete = 2
			}

			public BandRateTableElement_IsValidInOVerrideTable(Operation operation,
				EntityId tableId, EntityId rateBandId, RateType rateType, EntityId? currencyId) : base(tableId)
			{
				this.operation = (byte)operation;
				this.rateBandId = rateBandId;
				this.rateType = rateType;
				this.currencyId = currencyId;
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.RateBand_IsValidInOverrideTable(operation, entityId, rateBandId,
					rateType, currencyId);
			}

			/// <summary>
			/// The read order is operation, band, rate type, currency, matching WriteParameters.
			/// The two methods appear in reverse order in the class, but only the order in the
			/// stream counts.
			/// </summary>
			internal override void ReadParameters(DataUnitReader reader)
			{
				base.ReadParameters(reader);
				reader.Read(out operation);
				reader.Read(out rateBandId);
				DataUnitSerializer.Read(reader, out rateType);
				reader.Read(out currencyId);
			}

			internal override void WriteParameters(DataUnitWriter writer)
			{
				base.WriteParameters(writer);
				writer.Write(operation);
				writer.Write(rateBandId);
				DataUnitSerializer.Write(writer, rateType);
				writer.Write(currencyId);
			}

			private byte operation;
			private EntityId rateBandId;
			private RateType rateType;
			private EntityId? currencyId;
		}

		#endregion

		#region GetBurdenRateTableOnCheckInInfo

		/// <summary>
		/// Yes/no check on a burden rate table id, which is the base entity id.
		/// </summary>
		internal sealed class CanChangeBurdenRateTableAlgorithm :
			EntityFunction<BooleanValue>
		{
			public CanChangeBurdenRateTableAlgorithm(EntityId burdenRateTableId)
				: base(burdenRateTableId)
			{
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.CanChangeBurdenRateTableAlgorithm(entityId);
			}
		}

		#endregion

		#region HasProposalBurdenRates

		/// <summary>
		/// Yes/no check on a direct rate table id, which is the base entity id.
		/// </summary>
		internal sealed class HasProposalBurdenRates :
			EntityFunction<BooleanValue>
		{
			public HasProposalBurdenRates(EntityId directRateTableId)
				: base(directRateTableId)
			{
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.HasProposalBurdenRates(entityId);
			}
		}

		#endregion

		#region CanChangeBTLPosition

		/// <summary>
		/// The resource id, not the rate table id, is the base entity id. The table id and the new
		/// position follow it, and Execute passes the three values as table, resource, position.
		/// </summary>
		internal sealed class CanChangeBTLPosition :
			EntityFunction<BooleanValue>
		{
			public CanChangeBTLPosition(EntityId resourceRateTableId, EntityId resourceId, int position)
				: base(resourceId)
			{
				this.resourceRateTableId = resourceRateTableId;
				this.position = position;
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.CanChangeBTLPosition
					(resourceRateTableId, entityId, position);
			}

			internal override void WriteParameters(DataUnitWriter writer)
			{
				base.WriteParameters(writer);
				writer.Write(resourceRateTableId);
				writer.Write(position);
			}

			internal override void ReadParameters(DataUnitReader reader)
			{
				base.ReadParameters(reader);
				reader.Read(out resourceRateTableId);
				reader.Read(out position);
			}

			private EntityId resourceRateTableId;
			private int position;
		}

		#endregion

		#region GetResourceRateTableElement_CurrencyUsageInfo

		/// <summary>
		/// Usage check on a resource rate element. It sends an optional proposal id and then a
		/// currency id after the element id.
		/// </summary>
		internal sealed class ResourceRateTableElement_CurrencyUsageInfo :
			ObjectUsageFunction
		{
			public ResourceRateTableElement_CurrencyUsageInfo(EntityId id, EntityId? proposalId,
				EntityId currencyId) : base(id)
			{
				this.proposalId = proposalId;
				this.currencyId = currencyId;
			}

			internal override void WriteParameters(DataUnitWriter writer)
			{
				base.WriteParameters(writer);
				writer.Write(proposalId);
				writer.Write(currencyId);
			}

			internal override void ReadParameters(DataUnitReader reader)
			{
				base.ReadParameters(reader);
				reader.Read(out proposalId);
				reader.Read(out currencyId);
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.ResourceRateTableElement_CurrencyUsageInfo(EntityId, proposalId, currencyId);
			}

			private EntityId? proposalId;
			private EntityId currencyId;
		}

		#endregion

		#region GetResourceRateTable_ProposalWithWSTableUsageInfo

		/// <summary>
		/// Usage check on a resource rate table that sends only the table id.
		/// </summary>
		internal sealed class ResourceRateTable_ProposalWithWSTableUsageInfo :
			ObjectUsageFunction
		{
			public ResourceRateTable_ProposalWithWSTableUsageInfo(EntityId id) : base(id)
			{
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.ResourceRateTable_ProposalWithWSTableUsageInfo(EntityId);
			}
		}

		#endregion

		#region GetResourceRateTable_ProposalAlgoUsageInfo

		/// <summary>
		/// Usage check on a resource rate table that sends only the table id.
		/// </summary>
		internal sealed class ResourceRateTable_ProposalAlgoUsageInfo :
			ObjectUsageFunction
		{
			public ResourceRateTable_ProposalAlgoUsageInfo(EntityId id) : base(id)
			{
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.ResourceRateTable_ProposalAlgoUsageInfo(EntityId);
			}
		}

		#endregion

		#region GetResourceRateTableElement_CanSetCostTypeUsageInfo

		/// <summary>
		/// Usage check on a resource rate table element that sends only the element id.
		/// </summary>
		internal sealed class ResourceRateTableElement_CanSetCostTypeUsageInfo :
			ObjectUsageFunction
		{
			public ResourceRateTableElement_CanSetCostTypeUsageInfo(EntityId id) : base(id)
			{
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.ResourceRateTableElement_CanSetCostTypeUsageInfo(EntityId);
			}
		}

		#endregion

		#region Resource_HoursConversionRateTable_CanSwitchFromHoursUsageInfo

		/// <summary>
		/// Usage check on a resource rate table element that sends only the element id.
		/// </summary>
		internal sealed class ResourceRateTableElement_CanSwitchFromHoursUsageInfo :
			ObjectUsageFunction
		{
			public ResourceRateTableElement_CanSwitchFromHoursUsageInfo(EntityId id) : base(id)
			{
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.ResourceRateTableElement_CanSwitchFromHoursUsageInfo(EntityId);
			}
		}

		#endregion

		#region ResourceRateTableElement_CanSwitchRateBandUsageInfo

		/// <summary>
		/// The new rate band id is nullable and is written as such after the element id.
		/// </summary>
		internal sealed class ResourceRateTableElement_CanSwitchRateUsageBandInfo :
			ObjectUsageFunction
		{
			public ResourceRateTableElement_CanSwitchRateUsageBandInfo(EntityId id, EntityId? newRateBandId)
				: base(id)
			{
				this.newRateBandId = newRateBandId;
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.ResourceRateTableElement_CanSwitchRateBandUsageInfo(EntityId, newRateBandId);
			}

			internal override void WriteParameters(DataUnitWriter writer)
			{
				base.WriteParameters(writer);
				writer.Write(newRateBandId);
			}

			internal override void ReadParameters(DataUnitReader reader)
			{
				base.ReadParameters(reader);
				reader.Read(out newRateBandId);
			}

			private EntityId? newRateBandId;
		}

		#endregion

		#region GetDirectRateTableOnCheckInInfo

		/// <summary>
		/// Sends the direct rate table id as the base entity id, with an optional band rate table
		/// id after it. A null band table id reaches the provider as null.
		/// </summary>
		internal sealed class CanChangeDirectRateTableBandRateTable :
			EntityFunction<BooleanValue>
		{
			public CanChangeDirectRateTableBandRateTable(EntityId directRateTableId,
				EntityId? bandRateTableId) : base(directRateTableId)
			{
				this.bandRateTableId = bandRateTableId;
			}

			internal override void WriteParameters(DataUnitWriter writer)
			{
				base.WriteParameters(writer);
				writer.Write(bandRateTableId);
			}

			internal override void ReadParameters(DataUnitReader reader)
			{
				base.ReadParameters(reader);
				reader.Read(out bandRateTableId);
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.CanChangeDirectRateTableBandRateTable(entityId, bandRateTableId);
			}

			private EntityId? bandRateTableId;
		}

		#endregion

		#region GetExchangeRateTableTimescaledExchangeRateOverrideUsageInfo

		/// <summary>
		/// Yes/no check on an exchange rate table id.
		/// </summary>
		internal sealed class HasTimescaledExchangeRateOverrides :
			EntityFunction<BooleanValue>
		{
			public HasTimescaledExchangeRateOverrides(EntityId exchangeRateTableId) : base(exchangeRateTableId)
			{
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.HasTimescaledExchangeRateOverrides(entityId);
			}
		}

		#endregion

        #region GetFactorRateTableElementOnUpdateInfo

        /// <summary>
        /// Usage check on a factor rate table element that sends only the element id.
        /// </summary>
        internal sealed class FactorRateTableElement_CanSetTimescaleUsageInfo :
			ObjectUsageFunction
		{
			public FactorRateTableElement_CanSetTimescaleUsageInfo(EntityId id) : base(id)
			{
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.FactorRateTableElement_CanSetTimescaleUsageInfo(EntityId);
			}
		}

		#endregion
        
		#region HasEscalationRates

		/// <summary>
		/// Yes/no check on one entity id, answered by the provider's IsUsingEscalationRates.
		/// </summary>
		internal sealed class IsUsingEscalationRates : EntityFunction<BooleanValue>
		{
			public IsUsingEscalationRates(EntityId id) : base(id)
			{
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.IsUsingEscalationRates(entityId);
			}
		}

		#endregion

		#region HasCostSources

		/// <summary>
		/// Yes/no check on one entity id, answered by the provider's HasCostSources.
		/// </summary>
		internal sealed class HasCostSources : EntityFunction<BooleanValue>
		{
			public HasCostSources(EntityId id) : base(id)
			{
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.HasCostSources(entityId);
			}
		}

		#endregion

		#region Material commands

			#region IsMaterialNameDuplicate

			/// <summary>
			/// The material's own id is the base entity id, and the parent id and the name follow
			/// it. The provider receives them as parent, id, name.
			/// </summary>
			internal sealed class IsMaterialNameDuplicate : EntityFunction<BooleanValue>
			{
				public IsMaterialNameDuplicate(EntityId parentId, EntityId id, string name) : base(id)
				{
					this.parentId = parentId;
					this.name = name;
				}

				internal override void WriteParameters(DataUnitWriter writer)
				{
					base.WriteParameters(writer);
					writer.Write(parentId);
					writer.Write(name);
				}

				internal override void ReadParameters(DataUnitReader reader)
				{
					base.ReadParameters(reader);
					reader.Read(out parentId);
					reader.Read(out name);
				}

				public override void Execute(IServerContext context)
				{
					Result = context.DataProvider.IsMaterialNameDuplicate(parentId, entityId, name);
				}

				private EntityId parentId;
				private string name;
			}

			#endregion

			#region FindLibraryMaterials

			/// <summary>
			/// Searches materials under one parent id by name pattern and material type, and
			/// returns them as DataRecord&lt;MaterialData&gt; items.
			/// </summary>
			internal sealed class FindLibraryMaterials :
				ServerFunction<DataContainer<DataRecord<MaterialData>>>
			{
				public FindLibraryMaterials(EntityId parentId, string namePattern, MaterialType type)
				{
					this.parentId = parentId;
					this.namePattern = namePattern;
					this.type = type;
				}

				internal override void WriteParameters(DataUnitWriter writer)
				{
					writer.Write(parentId);
					writer.Write(namePattern);
					DataUnitSerializer.Write(writer, type);
				}

				internal override void ReadParameters(DataUnitReader reader)
				{
					reader.Read(out parentId);
					reader.Read(out namePattern);
					DataUnitSerializer.Read(reader, out type);
				}

				public override void Execute(IServerContext context)
				{
					Result = context.DataProvider.FindLibraryMaterials(parentId, namePattern, type);
				}

				private EntityId parentId;
				private string namePattern;
				private MaterialType type;
			}

			#endregion

			#region GetProductDataSet

			internal sealed partial class GetProductDataSet : ServerCommand
			{
				/// <summary>
				/// The only parameter sent. Every other public field is filled by Execute on the
				/// server.
				/// </summary>
				public EntityId ParentId;
				public DataContainer<DataRecord<ProductData>> DataSet;
				public DequeBuffer<DataRecord<MaterialLibraryData>> LibraryDataSet;

				/// <summary>
				/// Built from the loaded products, then used as the id set for loading the main
				/// assemblies.
				/// </summary>
				public SetBuffer<EntityId> MainAssemblyIdSet;
				public DataRecord2<MaterialData>[] MainAssemblyDataSet;

				public override DataServerActionType Type
				{
					get { return DataServerActionType.LoadData; }
				}

				public override bool IsDataVersionSensitive
				{
					get
					{
						return true;
					}
				}

				/// <summary>
				/// Runs three loads in order: the products under ParentId with the model's default
				/// data flags, the material libraries under the same parent with only the Master
				/// flag, and then the main assembly materials of those products.
				/// </summary>
				public override void Execute(IServerContext context)
				{
					// Load products
					DataSet = context.DataProvider.GetEntityDataSet<Product, ProductData>
						(ParentId, EntityDescriptor<Product>.Descriptor.EntityModel.DefaultDataFlags);

					// With no products the method returns here, so this call does not fill
					// LibraryDataSet, MainAssemblyIdSet or MainAssemblyDataSet.
					if( DataSet.Count == 0 ) // =none)=
					{
						return;
					}

					// Load material libraries without product data
					LibraryDataSet =
						context.DataProvider.GetEntityDataSet<MaterialLibrary, MaterialLibraryData>
						(ParentId, CoreDataFlags.Master).Items;

					// Load product main assembly content.

					LoadMainAssemblyIdSet();

					// Loads each main assembly material with master, resource field, access tag,
					// detail and custom field data.
					MainAssemblyDataSet = context.DataProvider.GetEntityMultiDataSet<Material, MaterialData>
						(MainAssemblyIdSet, CoreDataFlags.Master | CoreDataFlags.ResourceFields |
						CoreDataFlags.AccessTags | CoreDataFlags.Detail | CoreDataFlags.CustomFields);
				}

				internal override void WriteParameters(DataUnitWriter writer)
				{
					writer.Write(ParentId);
				}

				internal override void ReadParameters(DataUnitReader reader)
				{
					reader.Read(out ParentId);
				}

				/// <summary>
				/// Must run after DataSet is loaded. It sizes the set from the product count and
				/// adds each product's main assembly id through Value, so every product record is
				/// expected to carry one.
				/// </summary>
				private void LoadMainAssemblyIdSet()
				{
					MainAssemblyIdSet = new SetBuffer<EntityId>(DataSet.Count);
					foreach( DataRecord<ProductData> record in DataSet )
					{
						MainAssemblyIdSet.Add(record.Data.MainAssemblyId.Value);
					}
				}
			}

			#endregion

			#region GetCustomFieldMinLengthOrPrecision

			/// <summary>
			/// Asks the provider for a nullable minimum length or precision for the given custom
			/// field type and id. The type is written through DataUnitSerializer, before the id.
			/// </summary>
			internal sealed class GetCustomFieldMinLengthOrPrecision : ServerCommand
			{
				public CustomFieldType FieldType;
				public EntityId Id;
				public int? Result;

				/// <summary>
				/// True, so this query is not dropped behind a data-modifying command.
				/// </summary>
				public override bool IsDataVersionSensitive
				{
					get
					{
						return true;
					}
				}

				public override void Execute(IServerContext context)
				{
					Result = context.DataProvider.GetCustomFieldMinLengthOrPrecision(
						FieldType, Id);
				}

				internal override void WriteParameters(DataUnitWriter writer)
				{
					DataUnitSerializer.Write(writer, FieldType);
					writer.Write(Id);
				}

				internal override void ReadParameters(DataUnitReader reader)
				{
					DataUnitSerializer.Read(reader, out FieldType);
					reader.Read(out Id);
				}

				internal override void WriteResult(DataUnitWriter writer)
				{
					writer.Write(Result);
				}

				internal override void ReadResult(DataUnitReader reader)
				{
					reader.Read(out Result);
				}
			}

			#endregion
			
		#endregion

		#region Lock commands

		#region PutLocks

		/// <summary>
		/// Represents a lock check-out with long timeout for explicit lock release.
		/// </summary>
		internal sealed class PutLocks : ServerFunction<LockConflictInfo>
		{
			/// <summary>
			/// Locks collected by Add in call order and sent as one list. Execute hands the whole
			/// list to LockManager.PutLocks, whose conflict info becomes Result.
			/// </summary>
			internal DequeBuffer<Lock> items;

			public PutLocks()
			{
				// Only the constructing side runs this. On the server, ReadParameters supplies
				// items, because Read skips constructors.
				items = new DequeBuffer<Lock>();
			}

			public void Add(LockKey key, LockType type)
			{
				items.Add(new Lock(key, type));
			}

			public override bool IsDataVersionSensitive
			{
				get
				{
					return false;
				}
			}

			public override void Execute(IServerContext context)
			{
				Result = context.LockManager.PutLocks(items);
			}

			internal override void WriteParameters(DataUnitWriter writer)
			{
				DataUnitSerializer.Write(writer, items);
			}

			internal override void ReadParameters(DataUnitReader reader)
			{
				DataUnitSerializer.Read(reader, out items);
			}
		}

		#endregion

		#region UpdateLocks

		/// <summary>
		/// Represents lock check-out for termination of a lock session.
		/// </summary>
		/// <remarks>
		/// A lock check-out that does not follow a check-in command is considered as a lock =release=
		/// command. That is the corresponding lock objects are in fact destroyed on the server.
		///
		/// A lock check-out that follows a check-in command is considered as a lock =update=
		/// command. In such a case, write locks may be downgraded to read locks instead of being
		/// destroyed.
		/// </remarks>
		internal sealed class UpdateLocks : ServerAction
		{
			public UpdateLocks()
			{
				// Starts empty. Add keeps keys in a layout where the first downgradeCount entries
				// are read locks to downgrade and the rest are locks to release.
				keys = new DequeBuffer<LockKey>(0);
			}

			/// <summary>
			/// True, so this command still runs while the session shuts down.
			/// </summary>
			public override bool IgnoreConnectionClosedException
			{
				get { return true; }
			}

			/// <summary>
			/// Gets the number of write locks to be downgraded to read locks.
			/// </summary>
			/// <remarks>
			/// This is possible only after a successful check-in command for write locks.
			/// </remarks>
			public int DowngradeCount
			{
				get
				{
					return downgradeCount;
				}
			}

			/// <summary>
			/// Gets the number of locks to be completely released.
			/// </summary>
			public int ReleaseCount
			{
				get
				{
					return Count - DowngradeCount;
				}
			}

			/// <summary>
			/// Gets the total number of locks to be updated.
			/// </summary>
			public int Count
			{
				get
				{
					return keys.Count;
				}
			}

			/// <summary>
			/// Gets the range of keys to be downgraded.
			/// </summary>
			public IEnumerable<LockKey> DowngradeKeys
			{
				get
				{
					// With downgradeCount 0 the range is 0 to -1, which yields nothing.
					return KeyRange(0, DowngradeCount - 1);
				}
			}

			/// <summary>
			/// Gets the range of keys to be completely released.
			/// </summary>
			public IEnumerable<LockKey> ReleaseKeys
			{
				get
				{
					// When Count equals DowngradeCount, this range is empty as well.
					return KeyRange(DowngradeCount, Count - 1);
				}
			}

			/// <summary>
			/// Generates all keys in the specified range.
			/// </summary>
			/// <param name="lo">Lower bound, inclusive.</param>
			/// <param name="hi">Upper bound, inclusive.</param>
			private IEnumerable<LockKey> KeyRange(int lo, int hi)
			{
				// The sequence is lazy: keys are read when it is enumerated, not when
				// DowngradeKeys or ReleaseKeys is called, so Add calls made in between change what
				// it yields.
				for( int i = lo; i <= hi; i++ )
				{
					yield return keys[i];
				}
			}

			/// <summary>
			/// Adds a key to be updated.
			/// </summary>
			/// <param name="key">The key to be updated.</param>
			/// <param name="type">The type of the lock to be updated.</param>
			/// <remarks>
			/// A read lock must never be added after a write lock has been added. Otherwise the overall
			/// lock acquisition code is incorrect and this method may fail.
			/// </remarks>
			public void Add(LockKey key, LockType type)
			{
				// Read keys go to the front and extend the downgrade region by one. For example,
				// adding read locks A, B and C gives keys C, B, A with downgradeCount 3.
				if( type == LockType.Read )
				{
					keys.AddToFront(key);
					downgradeCount++;
				}
				else
				{
					// Scan for the key among those to be downgraded.
					// This is an O(k) lookup where k is the number of all read locks in this update
					// command. Since k is typically quite small and the read keys come first,
					// it is reasonably fast, especially considering that one will not add many write
					// locks anyway.
					int lo = 0;
					int hi = downgradeCount - 1;
					// Only the first downgradeCount slots, the read keys, are scanned; the write
					// keys at the back are never compared.
					while( lo <= hi && keys[lo] != key )
					{
						lo++;
					}

					// Continuing the example, a write lock on B finds B at index 1. It moves A
					// from index 2 into index 1, puts B at index 2, and lowers downgradeCount to
					// 2, so C and A are downgraded and B is released.
					if( lo <= hi )
					{
						// Found a matching read lock. Swap it to the end and decrease the downgrade counter.
						// NOTE: we cannot simply delete it from the buffer as that would take O(n).
						if( lo != hi )
						{
							keys[lo] = keys[hi];
							keys[hi] = key;
						}

						// When the match is already the last read key, no swap is needed: lowering
						// the count alone moves that key into the release region.
						downgradeCount--;
					}
					else
					{
						// Could not found a read lock, so add the write lock to the end.
						keys.AddToBack(key);
					}
				}
			}

			public override void Execute(IServerContext context)
			{
				// Hands both ranges to the lock manager in one call. Both are derived from the
				// current keys and downgradeCount.
				context.LockManager.UpdateLocks(DowngradeKeys, ReleaseKeys);
			}

			internal override void WriteParameters(DataUnitWriter writer)
			{
				// The keys are sent in their current order, followed by downgradeCount. Together
				// these rebuild both ranges on the server without calling Add again.
				DataUnitSerializer.Write(writer, keys);
				writer.Write(downgradeCount);
			}

			internal override void ReadParameters(DataUnitReader reader)
			{
				DataUnitSerializer.Read(reader, out keys);
				reader.Read(out downgradeCount);
			}

			private DequeBuffer<LockKey> keys;
			private int downgradeCount;
		}

		#endregion

		#region ReleaseAllLocks

		/// <summary>
		/// Asks the lock manager to release all locks. It sends no parameters of its own and is
		/// flagged to run even while the connection is closing.
		/// </summary>
		internal sealed class ReleaseAllLocks : ServerAction
		{
			public override bool IgnoreConnectionClosedException
			{
				get { return true; }
			}

			public override void Execute(IServerContext context)
			{
				context.LockManager.ReleaseAllLocks();
			}
		}

		#endregion

		#endregion

		#region Modification commands

		/// <summary>
		/// Sends a modification list to be applied on the server, optionally followed by a nested
		/// lock command that runs within the same execution. The modification list also carries the
		/// result back.
		/// </summary>
		internal sealed class ApplyModifications : ServerCommand
		{
			#region Constructors

			/// <summary>
			/// lockCommand may be null; isReentrant sets what IsReentrant returns.
			/// </summary>
			public ApplyModifications(ModificationList modifications, ServerCommand lockCommand, bool isReentrant)
			{
				this.modifications = modifications;
				this.lockCommand = lockCommand;
				this.isReentrant = isReentrant;
			}

		    internal ApplyModifications()
		    {
		    }
		    #endregion

			#region Req13608: Reentrant mode support

			public override bool IsReentrant
			{
				get
				{
					return isReentrant;
				}
			}

			#endregion

			#region Serialization support

			public override DataServerActionType Type
			{
				get { return DataServerActionType.ApplyModifications; }
			}

			#endregion

			#region Execution

			public override void Execute(IServerContext context)
			{
				context.ApplyModifications(modifications);

				// The lock check-out is done after the modifications are applied.
				// Otherwise, when the write locks are released it is possible that
				// the network thread sees a modification, which is not yet applied to
				// the data model, so exception occurs when trying to send the response
				// to the client.
				if( lockCommand != null )
				{
					// The nested command runs directly against the same context, inside this
					// command's Execute, so the lock change happens in the same execution as the
					// modifications.
					lockCommand.Execute(context);
				}
			}

			#endregion

			#region De-serialization

			internal override void WriteParameters(DataUnitWriter writer)
			{
				base.WriteParameters(writer);
				// The nested lock command is written after the modifications, and it may be null.
				DataUnitSerializer.Write(writer, modifications);
				DataUnitSerializer.Write(writer, lockCommand);
			}

			internal override void ReadParameters(DataUnitReader reader)
			{
				base.ReadParameters(reader);
				DataUnitSerializer.Read(reader, out modifications);
				DataUnitSerializer.Read(reader, out lockCommand);
			}

			internal override void WriteResult(DataUnitWriter writer)
			{
				// There is no separate result field: the modification list writes and reads its
				// own result part, and ReadResult fills it into the list object this command
				// holds.
				modifications.WriteResult(writer);
			}

			internal override void ReadResult(DataUnitReader reader)
			{
				modifications.ReadResult(reader);
			}

			#endregion

			#region Implementation

			internal ModificationList modifications;

			private ServerCommand lockCommand;
			private bool isReentrant;

			#endregion
		}
		#endregion

		#region GetModification commands

		/// <summary>
		/// Does nothing when executed. The client gets the response frame, which WriteResponse
		/// fills with Response.Modifications as for any other command.
		/// </summary>
		internal sealed class GetModifications : ServerAction
		{
			public override void Execute(IServerContext context)
			{
			}
		}

		#endregion

		#region Library commands

			#region Open/Close library commands

			#region OpenProposalLibrary command

			/// <summary>
			/// Opens a proposal library in the server context by id; no result is returned.
			/// </summary>
			internal sealed class OpenProposalLibrary : EntityAction
			{
				public OpenProposalLibrary(EntityId id) : base(id)
				{
				}

				public override void Execute(IServerContext context)
				{
					context.OpenProposalLibrary(entityId);
				}
			}

			#endregion

			#region CloseProposalLibrary command

			internal sealed class CloseProposalLibrary : EntityAction
			{
				public CloseProposalLibrary(EntityId id) : base(id)
				{
				}

				/// <summary>
				/// Version-sensitive and run during shutdown, so a library close queued behind a
				/// modification still executes, even when the connection is closing.
				/// </summary>
				public override bool IsDataVersionSensitive
				{
					get
					{
						return true;
					}
				}

				public override bool IgnoreConnectionClosedException
				{
					get { return true; }
				}


				public override void Execute(IServerContext context)
				{
					context.CloseProposalLibrary(entityId);
				}
			}

			#endregion

			#endregion

			#region CanDisableMaterialMultiCurrency

			/// <summary>
			/// Represents a CanDisableMaterialMultiCurrency command.
			/// </summary>
			internal sealed class CanDisableMaterialMultiCurrency :
				EntityFunction<BooleanValue>
			{
				/// <summary>
				/// The library id is the base entity id.
				/// </summary>
				public CanDisableMaterialMultiCurrency(EntityId libraryId) : base(libraryId)
				{
				}

				public override void Execute(IServerContext context)
				{
					Result = context.DataProvider.CanDisableMaterialMultiCurrency(entityId);
				}
			}

			#endregion

			#region GetLibraryOnCheckInInfo

			/// <summary>
			/// Usage check on a library that sends a currency id after the library id.
			/// </summary>
			internal sealed class Library_CurrencyUsageInfo :
				ObjectUsageFunction
			{
				private EntityId currencyId;

				public Library_CurrencyUsageInfo(EntityId id, EntityId currencyId) : base(id)
				{
					this.currencyId = currencyId;
				}

				internal override void WriteParameters(DataUnitWriter writer)
				{
					base.WriteParameters(writer);
					writer.Write(currencyId);
				}

				internal override void ReadParameters(DataUnitReader reader)
				{
					base.ReadParameters(reader);
					reader.Read(out currencyId);
				}

				public override void Execute(IServerContext context)
				{
					Result = context.DataProvider.Library_CurrencyUsageInfo(entityId, currencyId);
				}
			}

			#endregion

		#endregion

		#region Proposal commands

			#region OpenProposal command

			/// <summary>
			/// Represents an OpenProposal command.
			/// </summary>
			internal sealed class OpenProposal : EntityFunction<ProposalContent>
			{
				/// <summary>
				/// Opens a proposal through the server context, not the data provider, and returns
				/// its content. Its Type, OpenProposal, sets the request apart from plain loads.
				/// </summary>
				public OpenProposal(EntityId id) : base(id)
				{
				}

				public override DataServerActionType Type
				{
					get { return DataServerActionType.OpenProposal; }
				}

				public override void Execute(IServerContext context)
				{
					Result = context.OpenProposal(entityId);
				}
			}

			#endregion

			#region CopyProposal

			/// <summary>
			/// Copies a proposal from a data record, with flags for the process log and the
			/// workflow data and an optional change log entry.
			/// </summary>
			internal sealed class CopyProposal : ServerAction
			{
				private DataRecord<ProposalData> info;
				private bool includeProcessLog;
				private bool resetWfData;
				private DataRecord<ChangeLogEntryData> logEntry;

				public CopyProposal(
					DataRecord<ProposalData> info,
					bool includeProcessLog,
					bool resetWfData,
					ChangeLogEntryData logEntry)
				{
					this.info = info;
					this.includeProcessLog = includeProcessLog;
					this.resetWfData = resetWfData;
					// The log entry is turned into a record with a fresh id here, on the
					// constructing side, so that id travels with the request. A null entry leaves
					// logEntry null.
					if( logEntry != null )
					{
						this.logEntry = logEntry.ToDataRecord(EntityId.NewId());
					}
				}

				public override bool IsReentrant
				{
					get
					{
						// We allow re-entrancy, because we have "pre/post modified" events
						// registered, which we call inside method.
						return true;
					}
				}

				public override void Execute(IServerContext context)
				{
					context.CopyProposal(info, includeProcessLog, resetWfData, logEntry);
				}

				internal override void WriteParameters(DataUnitWriter writer)
				{
					base.WriteParameters(writer);
					// The order is record, the process log flag, the workflow reset flag, then the
					// log entry record, and ReadParameters reads them back in that order.
					DataUnitSerializer.Write(writer, info);
					writer.Write(includeProcessLog);
					writer.Write(resetWfData);
					DataUnitSerializer.Write(writer, logEntry);
				}

				internal override void ReadParameters(DataUnitReader reader)
				{
					base.ReadParameters(reader);
					DataUnitSerializer.Read(reader, out info);
					reader.Read(out includeProcessLog);
					reader.Read(out resetWfData);
					DataUnitSerializer.Read(reader, out logEntry);
				}
			}

			#endregion

			#region GetProposalEntities

			/// <summary>
			/// Returns the same ProposalContent type as OpenProposal, but loads it through the data
			/// provider and reports LoadData.
			/// </summary>
			internal sealed class GetProposalEntities : EntityFunction<ProposalContent>
			{
				public GetProposalEntities(EntityId proposalId) : base(proposalId)
				{
				}

				public override DataServerActionType Type
				{
					get { return DataServerActionType.LoadData; }
				}

				public override void Execute(IServerContext context)
				{
					Result = context.DataProvider.GetProposalEntities(entityId);
				}
			}

			#endregion

			#region CloseProposal command

			internal sealed class CloseProposal : EntityAction
			{
				public CloseProposal(EntityId id) : base(id)
				{
				}

				/// <summary>
				/// Version-sensitive and run during shutdown, like CloseProposalLibrary, so a
				/// queued close is not skipped.
				/// </summary>
				public override bool IsDataVersionSensitive
				{
					get
					{
						return true;
					}
				}

				public override bool IgnoreConnectionClosedException
				{
					get { return true; }
				}

				public override void Execute(IServerContext context)
				{
					context.CloseProposal(entityId);
				}
			}

			#endregion

			#region AcquireProposalExclusiveAccess command

			/// <summary>
			/// Requests exclusive access to a proposal through the server context; no result is
			/// returned.
			/// </summary>
			internal sealed class AcquireProposalExclusiveAccess : EntityAction
			{
				public AcquireProposalExclusiveAccess(EntityId id) : base(id)
				{
				}

				public override void Execute(IServerContext context)
				{
					context.AcquireProposalExclusiveAccess(entityId);
				}
			}

			#endregion

			#region ReleaseProposalExclusiveAccess command

			internal sealed class ReleaseProposalExclusiveAccess : EntityAction
			{
				public ReleaseProposalExclusiveAccess(EntityId id) : base(id)
				{
				}

				/// <summary>
				/// Runs during shutdown too, so access taken with AcquireProposalExclusiveAccess is
				/// still released while the connection closes.
				/// </summary>
				public override bool IgnoreConnectionClosedException
				{
					get { return true; }
				}

				public override void Execute(IServerContext context)
				{
					context.ReleaseProposalExclusiveAccess(entityId);
				}
			}

			#endregion

		#endregion

		#region Resource commands

			#region Resource_CanSetNonLaborTypeUsageInfo

			/// <summary>
			/// Usage check on a resource that sends only the resource id.
			/// </summary>
			internal sealed class Resource_CanSetNonLaborTypeUsageInfo : ObjectUsageFunction
			{
				public Resource_CanSetNonLaborTypeUsageInfo(EntityId id) : base(id)
				{
				}

				public override void Execute(IServerContext context)
				{
					Result = context.DataProvider.Resource_CanSetNonLaborTypeUsageInfo(EntityId);
				}
			}

		#endregion

		#region ProposalResourceFieldExists

		/// <summary>
		/// Checks by name alone, with no entity id, through the provider's
		/// ProposalResourceFieldExists.
		/// </summary>
		internal sealed class ProposalResourceFieldExists :
			ServerFunction<BooleanValue>
		{
			private string name;

			public ProposalResourceFieldExists(string name)
			{
				this.name = name;
			}

			internal override void WriteParameters(DataUnitWriter writer)
			{
				base.WriteParameters(writer);
				writer.Write(name);
			}

			internal override void ReadParameters(DataUnitReader reader)
			{
				base.ReadParameters(reader);
				reader.Read(out name);
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.ProposalResourceFieldExists(name);
			}
		}

		#endregion

		#region ResourceField_HasRegExUsage

		/// <summary>
		/// Yes/no check on a resource field id, read through the EntityId property.
		/// </summary>
		internal sealed class ResourceField_HasRegExUsage : EntityFunction<BooleanValue>
		{
			public ResourceField_HasRegExUsage(EntityId id) : base(id)
			{
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.ResourceField_HasRegExUsage(EntityId);
			}
		}

		#endregion
		#endregion

		#region System commands

		#region CanChangeSystemPeriod

		/// <summary>
		/// Sends a base year and a total number of years, in that order, and returns the provider's
		/// yes/no answer.
		/// </summary>
		internal sealed class CanChangeSystemPeriod : ServerFunction<BooleanValue>
		{
			private int baseYear;
			private int totalYears;

			public CanChangeSystemPeriod(int baseYear, int totalYears)
			{
				this.baseYear = baseYear;
				this.totalYears = totalYears;
			}

			internal override void WriteParameters(DataUnitWriter writer)
			{
				base.WriteParameters(writer);
				writer.Write(baseYear);
				writer.Write(totalYears);
			}

			internal override void ReadParameters(DataUnitReader reader)
			{
				base.ReadParameters(reader);
				reader.Read(out baseYear);
				reader.Read(out totalYears);
			}

			public override void Execute(IServerContext context)
			{
				Result = context.DataProvider.CanChangeSystemPeriod(baseYear, totalYears);
			}
		}
	
		#endregion

		#region Validate Windows user command

		/// <summary>
		/// Passes a user name and a password, written in that order, to context.ValidateWinUser and
		/// returns its yes/no answer.
		/// </summary>
		internal sealed class ValidateWinUser :
			ServerFunction<BooleanValue>
		{
			private string userName;
			private string password;

			public ValidateWinUser(string userName, string password)
			{
				this.userName = userName;
				this.password = password;
			}

			internal override void WriteParameters(DataUnitWriter writer)
			{
				base.WriteParameters(writer);
				writer.Write(userName);
				writer.Write(password);
			}

			internal override void ReadParameters(DataUnitReader reader)
			{
				base.ReadParameters(reader);
				reader.Read(out userName);
				reader.Read(out password);
			}

			public override void Execute(IServerContext context)
			{
				Result = context.ValidateWinUser(userName, password);
			}
		}

		#endregion

		#endregion

		#region Helpers

		/// <summary>
		/// Executes this command on the server.
		/// </summary>
		public abstract void Execute(IServerContext context);

		/// <summary>
		/// Serializes this command's result into the specified data unit writer.
		/// </summary>
		internal abstract void WriteResult(DataUnitWriter writer);

		/// <summary>
		/// De-serializes this command's result from the specified data unit reader.
		/// </summary>
		internal abstract void ReadResult(DataUnitReader reader);

		/// <summary>
		/// If this command does have a response.
		/// </summary>
		public bool HasResponse
		{
			get
			{
				// Fixed at true for every command, actions included. Actions still receive the
				// error flag and the modification lists.
				return true;
			}
		}

		/// <summary>
		/// Gets a boolean value indicating if this command should be omitted if there is another
		/// command in the queue which modifies server data.
		/// </summary>
		/// <remarks>
		/// A read-only command can always be omitted in favor of a data-modifying command.
		/// On the other hand, if <see cref="IsDataVersionSensitive"/> returns =true=, then even if a
		/// read-only command is in front of a data-modifying command, the former will be executed first.
		/// </remarks>
		/// <example>
		/// Consider a read-only checkout command in front of a modification request and a lock release
		/// request. If <see cref="IsDataVersionSensitive"/> returned =false= for the read-only command's
		/// class, its execution would be omitted. Since <see cref="IsDataVersionSensitive"/> "currently"
		/// performs this task, this query always executed.
		/// </example>
		public virtual bool IsDataVersionSensitive
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a boolean value indicating if this command is reentrant, that is if it can be
		/// executed when another a different command in execution.
		/// </summary>
		/// <remarks>
		/// Reentrancy obviously means that the implementation is thread-safe. On the other hand,
		/// a non-reentrant command is presumed to require executive lock on the server, which
		/// is however not true in general.
		/// </remarks>
		/// <example>
		/// Consider a command C1 scheduled for execution in the session queue. Now assume an error
		/// occurs during execution of an unrelated command C2 by another session (or even the
		/// same session). This will cause the exception handler to schedule a rollback command C0
		/// in the queue. C0 is then pushed to front by the queue manager, which means that it will
		/// be executed next once a worker thread becomes available. However, if C1 did not return
		/// =true= from <see cref="IsReentrant"/>, the rollback command could be deadlocked - if
		/// C1 required executive lock to be acquired before its execution.
		/// </example>
		public virtual bool IsReentrant
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a boolean value indicating if this command should be executed during session shutdown.
		/// </summary>
		/// <remarks>
		/// This is used to execute the =GetModifications= command after a data modification request.
		/// </remarks>
		public virtual bool IgnoreConnectionClosedException
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets the requested server action type.
		/// </summary>
		public virtual DataServerActionType Type
		{
			get
			{
				return DataServerActionType.Other;
			}
		}

		/// <summary>
		/// Gets the received response.
		/// </summary>
		internal ServerResponse Response;

        /// <summary>
        /// Serializes this command's parameters into the specified data unit writer.
        /// </summary>
        internal virtual void WriteParameters(DataUnitWriter writer)
        {
        }

        /// <summary>
        /// De-serializes this command's parameters from the specified data unit reader.
        /// </summary>
        internal virtual void ReadParameters(DataUnitReader reader)
        {
        }

		/// <summary>
		/// Serializes this command ignoring the command's response.
		/// </summary>
		internal void WriteRequest(Stream output)
		{
			using( DataUnitWriter writer = new DataUnitWriter(output) )
			{
				// The writer exists only for this one request.
				WriteRequest(writer);
			}
		}

		/// <summary>
		/// Serializes this command ignoring the command's response.
		/// </summary>
		internal void WriteRequest(DataUnitWriter writer)
		{
			// A request is the command's type followed by its parameters; the result is not part
			// of it.
			Write(writer, this);
		}

		/// <summary>
		/// De-serializes a command and ignores its response.
		/// </summary>
		internal static ServerCommand ReadRequest(Stream input)
		{
			using( DataUnitReader reader = new DataUnitReader(input) )
			{
				return ReadRequest(reader);
			}
		}

		/// <summary>
		/// De-serializes a command and ignores its response.
		/// </summary>
		internal static ServerCommand ReadRequest(DataUnitReader reader)
		{
			return Read(reader);
		}

		/// <summary>
		/// Serializes this command's response only.
		/// </summary>
		/// <param name="output">Destination stream.</param>
		internal void WriteResponse(Stream output)
		{
			using( DataUnitWriter writer = new DataUnitWriter(output) )
			{
				// The writer exists only for this one response.
				WriteResponse(writer);
			}
		}

		/// <summary>
		/// De-serializes this command's response only.
		/// </summary>
		/// <param name="input">Source stream.</param>
		internal void ReadResponse(Stream input)
		{
			using( DataUnitReader reader = new DataUnitReader(input) )
			{
				ReadResponse(reader);
			}
		}

		/// <summary>
		/// Serializes this command's response into the specified data unit writer: the error the
		/// command raised, if any, the modifications reported with it, and then the result, which
		/// only a command that ran without error has.
		/// </summary>
		internal void WriteResponse(DataUnitWriter writer)
		{
			// Layout: a flag telling whether an error follows, the error itself, the modification
			// lists, and the result only when there was no error. For a failed command the reader
			// stops after the lists and never calls ReadResult.
			writer.Write(Response.Exception != null);
			if( Response.Exception != null )
			{
				writer.Write(Response.Exception);
			}
			// A null Modifications array is written as an empty list, so after ReadResponse the
			// receiver sees an empty array, never null. Each list is written as a base unit.
			writer.Write(new DequeBuffer<ModificationList>(Response.Modifications ?? new ModificationList[0]), item => writer.WriteBaseUnit(item));
			if( Response.Exception == null )
			{
				WriteResult(writer);
			}
		}

		/// <summary>
		/// De-serializes this command's response from the specified data unit reader.
		/// </summary>
		internal void ReadResponse(DataUnitReader reader)
		{
			bool hasException;
			DequeBuffer<ModificationList> modifications;

			reader.Read(out hasException);
			// Cleared before reading, so an error from an earlier use of this command object does
			// not remain when the new response has none.
			Response.Exception = null;
			if( hasException )
			{
				reader.Read(out Response.Exception);
			}
			reader.Read(out modifications, reader.ReadBaseUnit);
			// Turned into an array, which is empty when the server sent no modification lists.
			Response.Modifications = modifications.ToArray();
			// Mirrors WriteResponse: the result bytes exist only when no error was written.
			if( Response.Exception == null )
			{
				ReadResult(reader);
			}
		}

		/// <summary>
		/// Serializes the specified command.
		/// </summary>
		/// <param name="writer">Backend IO device.</param>
		/// <param name="value">The command to serialize.</param>
		internal static void Write(DataUnitWriter writer, ServerCommand value)
		{
			// A null command is written as a null type and nothing else, and Read turns that back
			// into null.
			if( value == null )
			{
				writer.Write((Type) null);
			}
			else
			{
				// The runtime type is written, not the declared one, so Read can recreate the
				// exact subclass before reading its parameters.
				writer.Write(value.GetType());
				value.WriteParameters(writer);
			}
		}

		/// <summary>
		/// De-serializes a command from the specified reader.
		/// </summary>
		/// <param name="reader">Backend IO device.</param>
		/// <returns>The de-serialized command.</returns>
		internal static ServerCommand Read(DataUnitReader reader)
		{
			Type type;
			ServerCommand result;

			type = reader.ReadType();
			if( type == null )
			{
				return null;
			}
			// Rejects types outside the command hierarchy, and abstract ones such as
			// EntityFunction, before any instance is created.
			if( !typeof(ServerCommand).IsAssignableFrom(type) || type.IsAbstract )
			{
				throw new InvalidCastException(string.Format(
					"Type '{0}' is not a server command.", type.FullName));
			}
			// GetUninitializedObject runs no constructor and no field initializer, so every field
			// stays at its default until ReadParameters runs. Any state Execute needs must be
			// restored there, and Response is not part of the request, so it stays at its default
			// too.
			result = (ServerCommand) FormatterServices.GetUninitializedObject(type);
			result.ReadParameters(reader);
			return result;
		}

		#endregion
	}
}
