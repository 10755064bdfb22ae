/*
 * Bundles one proposal's header record and its detail tables into a single unit that the IDataUnit
 * machinery can persist as one flat sequence. WriteContent and ReadContent walk the members in the
 * same fixed order, which is not the declaration order. The stream carries no field tags, so a
 * table is identified only by its position in that sequence. Four single-record members,
 * MasterData, SummaryFieldMap, ResourceInfoMap and SectionBInfo, go through DataUnitSerializer.
 * The container tables use the writer's and reader's own Write and Read overloads.
 */
using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO{
	internal sealed class ProposalContent:IDataUnit{
		//	Main Tables
		internal ProposalData MasterData;
		//	Summary Field Tables
		internal DataContainer<DataRecord<SummaryFieldDefinitionData>> SummaryFieldDefinitions;
		internal DataContainer<DataRecord3<SummaryFieldStandardValueData>> SummaryFieldValues;
		internal SummaryFieldMapData SummaryFieldMap;
		//	Resource Field Tables
		internal DataContainer<DataRecord<ResourceFieldDefinitionData>> PrpResourceFieldDefinitions;
		internal DataContainer<DataRecord3<ResourceFieldStandardValueData>> PrpResourceFieldValues;
		internal ResourceInfoMapData ResourceInfoMap;
		internal DataContainer<DataRecord<AutogroupData>> Autogroups;
		internal DataContainer<DataRecord<ResourceAllocationData>> ResourceAllocations;
		internal DataContainer<DataRecord<ThreePointEstimateData>> ThreePointEstimates;
		internal DataContainer<DataRecord<WorkflowRoleData>> WorkflowRoles;
		internal DataContainer<DataRecord3<WorkflowRoleUserData>> WorkflowRoleUsers;
		internal DataContainer<DataRecord<WorkflowStepData>> WorkflowSteps;
		internal DataContainer<DataRecord<ProductAssignmentData>> ProductAssignments;
		internal DataContainer<DataRecord<TaskPermissionInfoData>> DefaultTaskRightsRecords;
		internal SectionBInfoData SectionBInfo;
		internal DataContainer<DataRecord<SummaryFieldTextInfoData>> SummaryFieldTextInfo;
		internal DataContainer<DataRecord<TaskData>> TaskRecords;
		internal DataContainer<DataRecord3<ResourceAssignmentData>> PrpResourceRecords;
		internal DataContainer<DataRecord3<ActivityData>> Activities;
		internal DataContainer<DataRecord3<ActivityResourceData>> ActivityResources;
		internal DataContainer<DataRecord3<FormulaAssignmentData>> FormulaAssignments;
		internal DataContainer<DataRecord3<FormulaAssignmentResourceData>> FormulaAssignmentResources;
		internal DataContainer<DataRecord3<TravelAssignmentData>> PrpTravelRecords;
		internal DataContainer<DataRecord3<ResourceGroupAssignmentData>> ResourceGroups;
		internal DataContainer<DataRecord3<ResourceSetAssignmentData>> ResourceSets;
		internal DataContainer<DataRecord<NotesWithAttachmentsData>> TaskNotes;
		internal DataContainer<DataRecord<TaskLinkData>> TaskLinks;
		internal DataContainer<DataRecord<LaborCategoryData>> LaborCategories;
		/// <summary>
		/// This is an explicit interface implementation, so it is reachable only through an
		/// IDataUnit reference. The sequence below is the stream layout. Any insertion, removal or
		/// swap must be made at the same position in ReadContent, or every later table is read from
		/// the wrong data.
		/// </summary>
		void IDataUnit.WriteContent(DataUnitWriter writer){
			DataUnitSerializer.Write(writer,MasterData);
			writer.Write(SummaryFieldDefinitions);
			writer.Write(SummaryFieldValues);
			DataUnitSerializer.Write(writer,SummaryFieldMap);
			writer.Write(PrpResourceFieldDefinitions);
			writer.Write(PrpResourceFieldValues);
			DataUnitSerializer.Write(writer,ResourceInfoMap);
			writer.Write(Autogroups);
			writer.Write(ResourceAllocations);
			writer.Write(ThreePointEstimates);
			// ProductAssignments is written right after ThreePointEstimates, although the workflow
			// tables are declared before it. The stream follows this method, not the field list.
			writer.Write(ProductAssignments);
			writer.Write(TaskRecords);
			writer.Write(PrpResourceRecords);
			writer.Write(Activities);
			writer.Write(ActivityResources);
			writer.Write(FormulaAssignments);
			writer.Write(FormulaAssignmentResources);
			writer.Write(PrpTravelRecords);
			writer.Write(ResourceGroups);
			writer.Write(ResourceSets);
			writer.Write(TaskNotes);
			// The workflow tables come after TaskNotes in the stream, far from where they are
			// declared.
			writer.Write(WorkflowRoles);
			writer.Write(WorkflowRoleUsers);
			writer.Write(WorkflowSteps);
			writer.Write(TaskLinks);
			writer.Write(LaborCategories);
			// SectionBInfo and SummaryFieldTextInfo close the sequence, so a table appended after
			// them leaves the positions of all earlier tables unchanged.
			DataUnitSerializer.Write(writer,SectionBInfo);
			writer.Write(SummaryFieldTextInfo);
		}
		/// <summary>
		/// Reads back through out parameters in exactly the order WriteContent used. Each call
		/// assigns its field, so whatever the instance held before is replaced, not merged.
		/// </summary>
		void IDataUnit.ReadContent(DataUnitReader reader){
			DataUnitSerializer.Read(reader,out MasterData);
			reader.Read(out SummaryFieldDefinitions);
			reader.Read(out SummaryFieldValues);
			DataUnitSerializer.Read(reader,out SummaryFieldMap);
			reader.Read(out PrpResourceFieldDefinitions);
			reader.Read(out PrpResourceFieldValues);
			DataUnitSerializer.Read(reader,out ResourceInfoMap);
			reader.Read(out Autogroups);
			reader.Read(out ResourceAllocations);
			reader.Read(out ThreePointEstimates);
			reader.Read(out ProductAssignments);
			reader.Read(out TaskRecords);
			reader.Read(out PrpResourceRecords);
			reader.Read(out Activities);
			reader.Read(out ActivityResources);
			reader.Read(out FormulaAssignments);
			reader.Read(out FormulaAssignmentResources);
			reader.Read(out PrpTravelRecords);
			reader.Read(out ResourceGroups);
			reader.Read(out ResourceSets);
			reader.Read(out TaskNotes);
			reader.Read(out WorkflowRoles);
			reader.Read(out WorkflowRoleUsers);
			reader.Read(out WorkflowSteps);
			reader.Read(out TaskLinks);
			reader.Read(out LaborCategories);
			DataUnitSerializer.Read(reader,out SectionBInfo);
			reader.Read(out SummaryFieldTextInfo);
		}
	}
}
