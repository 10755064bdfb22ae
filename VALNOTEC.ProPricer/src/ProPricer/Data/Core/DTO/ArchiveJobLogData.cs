/*
 * Carries one archive-job log entry through the DataUnit stream. It has a master section with the
 * job's name, description, runner, time span and error flag, and a detail section holding a list
 * of Detail rows. WriteContent and ReadContent walk the same fields in the same order after the
 * base content, and the inherited dataFlags choose which sections take part. Each Detail embeds a
 * ProposalInfo snapshot and serializes it inline.
 */
using System;

using VALNOTEC.Core.IO;

using ProposalTrackingStatus = VALNOTEC.ProPricer.Data.TrackingStatus;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class ArchiveJobLogData : CoreEntityData
	{
		internal String JobName;
		internal String JobDescription;
		internal String ExecutedBy;
		internal DateTime StartTime;
		internal DateTime EndTime;
		internal Boolean HasErrors;                                                

		/// <summary>
		/// The Detail flag here matches the guard that serializes this container only when that
		/// flag is set.
		/// </summary>
		[DataFlags( CoreDataFlags.Detail )]
		internal DataContainer<Detail> Details;

		internal ArchiveJobLogData() { }

		#region IDataUnit Members

		/// <summary>
		/// Writes the base content first, then the master fields, then Details. This method writes
		/// no marker for which sections are present, so the reader must hold the same dataFlags or
		/// every later value is misread.
		/// </summary>
		protected override void WriteContent( DataUnitWriter writer )
		{
			base.WriteContent( writer );

			if (dataFlags[CoreDataFlags.Master])
			{
				writer.Write( JobName );
				writer.Write( JobDescription );
				writer.Write( ExecutedBy );
				writer.Write( StartTime );
				writer.Write( EndTime );
				writer.Write( HasErrors );
			}

			// With Master set and Detail clear, the output ends after HasErrors and Details is
			// never written. With only Detail set, the six job fields are skipped.
			if (dataFlags[CoreDataFlags.Detail])
			{
				writer.Write( Details );
			}
		}

		/// <summary>
		/// Mirrors WriteContent step for step. Any field whose section flag is clear keeps whatever
		/// value it already held.
		/// </summary>
		protected override void ReadContent( DataUnitReader reader )
		{
			base.ReadContent( reader );

			if (dataFlags[CoreDataFlags.Master])
			{
				reader.Read( out JobName );
				reader.Read( out JobDescription );
				reader.Read( out ExecutedBy );
				reader.Read( out StartTime );
				reader.Read( out EndTime );
				reader.Read( out HasErrors );
			}

			if (dataFlags[CoreDataFlags.Detail])
			{
				reader.Read( out Details );
			}
		}

		#endregion

		#region Nested struct: Detail

		/// <summary>
		/// One log row: its position, a ProposalInfo snapshot, whether it was archived or deleted,
		/// and any error text.
		/// </summary>
		internal struct Detail : IDataUnit
		{
			internal Int32 Position;

			[DataContainer( ApplyPrefix=true )]
			internal ProposalInfo Proposal;

			internal Boolean Archived;
			internal Boolean Deleted;
			[Clob]
			internal String Error;

			#region IDataUnit Members

			/// <summary>
			/// Writes Proposal inline between Position and Archived, so ReadContent must call
			/// Proposal.ReadContent at the same point.
			/// </summary>
			void IDataUnit.WriteContent( DataUnitWriter writer )
			{
				writer.Write( Position );
				Proposal.WriteContent( writer );
				writer.Write( Archived );
				writer.Write( Deleted );
				writer.Write( Error );
			}

			void IDataUnit.ReadContent( DataUnitReader reader )
			{
				reader.Read( out Position );
				// Called on the field itself, so the values read land in this Detail's Proposal
				// and not in a copy.
				Proposal.ReadContent( reader );
				reader.Read( out Archived );
				reader.Read( out Deleted );
				reader.Read( out Error );
			}

			#endregion

			#region Nested struct: ProposalInfo

			/// <summary>
			/// This is not an IDataUnit. It is serialized through the WriteContent and ReadContent
			/// calls that Detail makes, so every field must keep matching positions in both
			/// methods.
			/// </summary>
			internal struct ProposalInfo
			{
				internal String Name;
				internal String Version;
				internal String Description;
				internal String Number;
				internal ProposalTrackingStatus TrackingStatus;
				internal DateTime CreationDate;
				internal DateTime ModificationDate;
				internal DateTime? LockDate;
				internal String Creator;
				internal String Owner;
				internal String Manager;
				internal String BusinessUnit;

				internal String RFQ;
				internal String Grouping;
				[Clob]
				internal String Location;
				internal TimeUnit PeriodUnit;
				internal DateTime StartDate;
				internal DateTime EndDate;
				internal DateTime DueDate;
				internal ContractType ContractType;
				internal ProfitType FeeBase;
				internal String DirectRateTable;
				internal String BandRateTable;
				internal String BurdenRateTable;
				internal String TravelRateTable;
				internal String CerTable;
				internal String FactorRateTable;
				internal String ScheduledRateTable;
				internal String ResourceSetTable;
				internal String WorkScheduleTable;
				internal String ExchangeRateTable;

				internal void WriteContent( DataUnitWriter writer )
				{
					writer.Write( Name );
					writer.Write( Version );
					writer.Write( Description );
					writer.Write( Number );
					// Enum-typed fields (here and for PeriodUnit, ContractType and FeeBase) go
					// through DataUnitSerializer, and ReadContent uses the matching
					// DataUnitSerializer.Read at the same position.
					DataUnitSerializer.Write( writer, TrackingStatus );
					writer.Write( CreationDate );
					writer.Write( ModificationDate );
					writer.Write( LockDate );
					writer.Write( Creator );
					writer.Write( Owner );
					writer.Write( Manager );
					writer.Write( BusinessUnit );
					writer.Write( RFQ );
					writer.Write( Grouping );

					writer.Write( Location );
					DataUnitSerializer.Write( writer, PeriodUnit );
					writer.Write( StartDate );
					writer.Write( EndDate );
					writer.Write( DueDate );
					DataUnitSerializer.Write( writer, ContractType );
					DataUnitSerializer.Write( writer, FeeBase );
					writer.Write( DirectRateTable );
					writer.Write( BandRateTable );
					writer.Write( BurdenRateTable );
					writer.Write( TravelRateTable );
					writer.Write( CerTable );
					writer.Write( FactorRateTable );
					writer.Write( ScheduledRateTable );
					writer.Write( ResourceSetTable );
					writer.Write( WorkScheduleTable );
					writer.Write( ExchangeRateTable );
				}

				/// <summary>
				/// Reads in exactly the order WriteContent writes. A new field must be inserted at
				/// the same position in both methods.
				/// </summary>
				internal void ReadContent( DataUnitReader reader )
				{
					reader.Read( out Name );
					reader.Read( out Version );
					reader.Read( out Description );
					reader.Read( out Number );
					DataUnitSerializer.Read( reader, out TrackingStatus );
					reader.Read( out CreationDate );
					reader.Read( out ModificationDate );
					reader.Read( out LockDate );
					reader.Read( out Creator );
					reader.Read( out Owner );
					reader.Read( out Manager );
					reader.Read( out BusinessUnit );
					reader.Read( out RFQ );
					reader.Read( out Grouping );

					reader.Read( out Location );
					DataUnitSerializer.Read( reader, out PeriodUnit );
					reader.Read( out StartDate );
					reader.Read( out EndDate );
					reader.Read( out DueDate );
					DataUnitSerializer.Read( reader, out ContractType );
					DataUnitSerializer.Read( reader, out FeeBase );
					reader.Read( out DirectRateTable );
					reader.Read( out BandRateTable );
					reader.Read( out BurdenRateTable );
					reader.Read( out TravelRateTable );
					reader.Read( out CerTable );
					reader.Read( out FactorRateTable );
					reader.Read( out ScheduledRateTable );
					reader.Read( out ResourceSetTable );
					reader.Read( out WorkScheduleTable );
					reader.Read( out ExchangeRateTable );
				}
			}

			#endregion
		}

		#endregion
	}
}
