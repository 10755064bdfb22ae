using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Data.Core
{
	partial class ServerCommand
	{
		partial class GetEntityMultiDataSet<TEntity, TData>
		{
			#region Serialization

			internal override void WriteResult(DataUnitWriter writer)
			{
				writer.Write(Result, item => writer.WriteUnit(item));
			}

			internal override void ReadResult(DataUnitReader reader)
			{
				reader.Read(out Result, (out DataRecord2<TData> item) => reader.ReadUnit(out item));
			}

			#endregion
		}

		partial class GetProductDataSet
		{
			#region Serialization

			/// <summary>
			/// Without products only the empty product set is sent, as Execute loads nothing
			/// more.
			/// </summary>
			internal override void WriteResult(DataUnitWriter writer)
			{
				writer.Write(DataSet);
				if( DataSet.Count == 0 )
				{
					return;
				}

				DataUnitSerializer.Write(writer, LibraryDataSet);
				writer.Write(MainAssemblyIdSet.Count);
				foreach( EntityId id in MainAssemblyIdSet )
				{
					writer.Write(id);
				}
				writer.Write(MainAssemblyDataSet, item => writer.WriteUnit(item));
			}

			internal override void ReadResult(DataUnitReader reader)
			{
				reader.Read(out DataSet);
				if( DataSet.Count == 0 )
				{
					return;
				}

				DataUnitSerializer.Read(reader, out LibraryDataSet);
				int count = reader.ReadInt32();
				MainAssemblyIdSet = new SetBuffer<EntityId>(count);
				for( int i = 0; i < count; i++ )
				{
					MainAssemblyIdSet.Add(reader.ReadGuid());
				}
				reader.Read(out MainAssemblyDataSet, (out DataRecord2<MaterialData> item) => reader.ReadUnit(out item));
			}

			#endregion
		}
	}
}
