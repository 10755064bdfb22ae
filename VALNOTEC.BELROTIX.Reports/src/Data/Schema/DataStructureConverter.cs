/*
 * Converts a DataSourceStructure to its serializable DTO form and back, one descriptor at a time.
 * ToDTO walks each group and its child collection list, converting names, fields, hierarchy keys
 * and calculation info. FromDTO rebuilds them in reverse: it adds each group, attaches its
 * collections and then sets the top group. Each descriptor is converted anew every time it
 * appears, so one group that is both a key and a child, or is the top group, becomes separate
 * objects after a round trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Reports.Descriptors.Fields;
using VALNOTEC.BELROTIX.Reports.Descriptors.Groups;

namespace VALNOTEC.BELROTIX.Reports.Data.Schema
{
	//
	// DataStructureConvertet is used to convert DataSource structures into DTO and back from DTO
	//
	public class DataStructureConverter
	{
		public DataStructureConverter()
		{
		}

		public DataSourceStructure FromDTO(DataSourceStructureDTO dto)
		{
			var structure = new DataSourceStructure(dto.Name);

			// Dictionary keys are the group DTOs, and each key's value lists the DTOs of its child
			// collections.
			foreach (var groupDto in dto.Structure.Keys)
			{
				var groupDescriptor = FromDTO(groupDto);
				var collections = dto.Structure[groupDto].Select(i => FromDTO(i)).ToList();

				// The group is added first, and its collections are then attached to that same new
				// descriptor instance.
				structure.AddGroup(groupDescriptor);

				foreach (var collection in collections)
				{
					structure.AddCollection(groupDescriptor, collection);
				}
			}

			// The top group is converted separately, so it is a new descriptor rather than the one
			// added in the loop.
			structure.SetTopGroup(FromDTO(dto.TopGroup));

			return structure;
		}

		public DataSourceStructureDTO ToDTO(DataSourceStructure source)
		{
			// The top group is converted on its own, apart from the dictionary entries.
			var dto = new DataSourceStructureDTO { Name = source.Name, TopGroup = ToDTO(source.TopGroup) };
			var structure = new Dictionary<DataGroupDescriptorDTO, List<DataGroupDescriptorDTO>>();

			foreach (var group in source.Structure.Keys)
			{
				var groupDto = ToDTO(group);
				var children = source.Structure[group].Select(i => ToDTO(i)).ToList();

				structure.Add(groupDto, children);
			}

			dto.Structure = structure;

			return dto;
		}

		DataGroupDescriptorDTO ToDTO(DataGroupDescriptor source)
		{
			var dto = new DataGroupDescriptorDTO
			{
				Name = source.Name,
				DisplayName = source.DisplayName
			};

			dto.Fields = new List<DataFieldDescriptorDTO>();

			foreach (var field in source.Fields)
			{
				var fieldDTO = ToDTO(field);
				dto.Fields.Add(fieldDTO);
			}

			// Only hierarchical groups get HierarchicalInfo. Otherwise it stays null, which
			// FromDTO reads as non-hierarchical.
			if (source.IsHierarchical)
			{
				dto.HierarchicalInfo = ToDTO(source.HierarchicalInfo);
			}

			return dto;
		}

		HierarchicalInfoDTO ToDTO(HierarchicalInfo source)
		{
			return new HierarchicalInfoDTO { Key = ToDTO(source.Key), ParentKey = ToDTO(source.ParentKey) };
		}

		DataGroupDescriptor FromDTO(DataGroupDescriptorDTO dto)
		{
			var source = new DataGroupDescriptor(dto.Name, dto.DisplayName);

			foreach (var fieldDto in dto.Fields)
			{
				source.AddField(FromDTO(fieldDto));
			}

			if (dto.HierarchicalInfo != null)
			{
				var info = FromDTO(dto.HierarchicalInfo);
				source.SetHierarchicalInfo(info);
			}

			return source;
		}

		HierarchicalInfo FromDTO(HierarchicalInfoDTO dto)
		{
			return new HierarchicalInfo(FromDTO(dto.Key), FromDTO(dto.ParentKey));
		}

		DataFieldDescriptorDTO ToDTO(DataFieldDescriptor source)
		{
			return new DataFieldDescriptorDTO
			{
				Name = source.Name,
				DisplayName = source.DisplayName,
				ValueType = source.ValueType,
				CalculationInfo = ToDTO(source.CalculationInfo)
			};
		}

		FieldValueCalculationInfoDTO ToDTO(FieldValueCalculationInfo calculationInfo)
		{
			// Sum and HierarchicalSum share one DTO type, and the Type value tells them apart on
			// the way back.
			switch (calculationInfo.Type)
			{
				case DataFieldValueCalculationType.Sum:
				case DataFieldValueCalculationType.HierarchicalSum:

					// Info of either type is read as SumFieldValueCalculationInfo to copy its
					// group and field names.
					var info = calculationInfo as SumFieldValueCalculationInfo;
					return new SumFieldValueCalculationInfoDTO
					{
						Type = info.Type,
						FieldName = info.FieldName,
						GroupName = info.GroupName
					};

				// Every other type is written as None.
				default:
					return new FieldValueCalculationInfoDTO { Type = DataFieldValueCalculationType.None };
			}
		}

		DataFieldDescriptor FromDTO(DataFieldDescriptorDTO dto)
		{
			// The two trailing constructor arguments get null because the DTO has no members for
			// them.
			var field = new DataFieldDescriptor(dto.Name, dto.DisplayName, dto.ValueType, null, null);
			// The DTO's CalculationInfo must be non-null here, since its Type is read.
			var calc = FromDTO(dto.CalculationInfo);

			field.SetCalculation(calc);

			return field;
		}

		FieldValueCalculationInfo FromDTO(FieldValueCalculationInfoDTO dto)
		{
			switch (dto.Type)
			{
				case DataFieldValueCalculationType.Sum:
					var info = dto as SumFieldValueCalculationInfoDTO;
					// For example, Type Sum with GroupName "Lines" and FieldName "Amount" gives
					// SumFieldValueCalculationInfo("Lines", "Amount").
					return new SumFieldValueCalculationInfo(info.GroupName, info.FieldName);
				case DataFieldValueCalculationType.HierarchicalSum:
					var hierarchicalInfo = dto as SumFieldValueCalculationInfoDTO;
					// The same names build the hierarchical variant, which picks the hierarchical
					// calculator.
					return new HierarchicalSumFieldValueCalculationInfo(hierarchicalInfo.GroupName, hierarchicalInfo.FieldName);
				default:
					// Any other type maps to the shared None instance.
					return NoneFieldValueCalculationInfo.Instance;
			}
		}
	}
}
