using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace VALNOTEC.ProPricer.Model
{
	using VALNOTEC.Core.Collections;
	using Core.DataBuffers;
	using Data;
	using General;

	/// <summary>
	/// Defines a collection of discrete rates.
	/// </summary>
	[DebuggerDisplay("Count = {InternalCount}")]
	public sealed class DiscreteRateOverrideCollection : ICountProvider, IReadOnlyCollection<KeyValuePair<TimeFrame, double?>>,
		ICoreEnumerable<KeyValuePair<TimeFrame, double?>>, ITimescaleProvider, IRateSource
	{
		/// <summary>
		/// Incremented on every content change; enumerators capture it and become invalid once it
		/// differs.
		/// </summary>
		Int32 version;

		/// <summary>
		/// Gets the definition of the collection.
		/// </summary>
		public StandardRateOverrideDefinition Definition { get; }

		internal DiscreteRateOverrideCollection(StandardRateOverrideDefinition definition)
		{
			Definition = definition;
		}

		/// <summary>
		/// Gets a value whether the collection is accessible.
		/// </summary>
		public Boolean IsAccessible()
		{
			// The collection is undefined whenever the parent is not accessible, so IsAccessible
			// and IsUndefined are never both true.
			using (var scope = OpenSynchronizationScope())
				return Parent.IsAccessible() && !CoreIsUndefined();
		}

		/// <inheritdoc cref="BusinessObject.IsDisposed" />
		public Boolean IsDisposed()
		{
			return Parent.IsDisposed();
		}

		/// <summary>
		/// Gets a value whether the collection is undefined, e.g. no element isn't available or not accessible.
		/// </summary>
		public Boolean IsUndefined()
		{
			using (var scope = OpenSynchronizationScope())
				return !Parent.IsAccessible() || CoreIsUndefined();
		}

		/// <inheritdoc />
		public BusinessObject Parent
		{
			get { return Definition.Parent; }
		}

		/// <inheritdoc />
		public TimeUnit Timescale
		{
			get { return Definition.Timescale; }
		}

		/// <summary>
		/// Gets the count of elements.
		/// </summary>
		public Int32 Count
		{
			get
			{
				using (var scope = OpenAccessibleScope())
					return CoreCount;
			}
		}

		/// <summary>
		/// Gets the value of the element at the specified <paramref name="period"/> or sets a new value at the specified <paramref name="period"/>.<br />
		/// The period has to be a multiple of the <see cref="Timescale" />.
		/// </summary>
		public Double? this[TimeFrame period]
		{
			// Values are read and written through the definition's per-period descriptor, so the
			// timescale checks and change handling live in that descriptor.
			get { return GetDescriptor(period).GetNullableValue(Definition); }
			set { GetDescriptor(period).SetNullableValue(Definition, value); }
		}

		/// <summary>
		/// Gets the item at the specified index.<br />
		/// This is a unsafe operation as <see cref="IsAccessible"/> will not be ensured in this operation.
		/// </summary>
		public KeyValuePair<TimeFrame, Double?> this[int index]
		{
			get
			{
				// Only the parent's accessibility is checked here, not whether the collection is
				// defined, as the summary says.
				using (var scope = Parent.OpenAccessibleScope())
					return dataBuffer.DiscreteRates.GetAt(index);
			}
		}

		/// <summary>
		/// Clears the discrete rates.<br />
		/// Subsequently, <see cref="IsUndefined()"/> might return true.
		/// </summary>
		public void Clear()
		{
			using (var scope = OpenSynchronizationScope())
			{
				EnsureCanModify();
				// Modifying requires the parent to be in edit mode and the collection to be
				// defined.
				Definition.ClearDiscreteRates();
			}
		}

		/// <summary>
		/// Clears the discrete rates within the specified <paramref name="period"/>.<br />
		/// Subsequently, <see cref="IsUndefined()"/> might return true.
		/// </summary>
		public void Clear(TimePeriod period)
		{
			using (var scope = OpenSynchronizationScope())
			{
				EnsureCanModify();
				Definition.ClearDiscreteRates(period);
			}
		}

		/// <summary>
		/// Gets the enumerator to enumerate the collection.
		/// </summary>
		public CoreEnumerator<KeyValuePair<TimeFrame, double?>> GetEnumerator()
		{
			// The safe enumerator records the version and checks it again while enumerating, so it
			// notices changes made during enumeration.
			return CoreEnumerable.GetSafeEnumerator(this, 0);
		}

		IEnumerator<KeyValuePair<TimeFrame, Double?>> IEnumerable<KeyValuePair<TimeFrame, Double?>>.GetEnumerator()
		{
			return GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#region implementation of 'ICoreEnumerable'

		Workspace.SynchronizationScope ICoreEnumerable.OpenSynchronizationScope()
		{
			return OpenSynchronizationScope();
		}

		void ICoreEnumerable.EnsureIsAccessible()
		{
			EnsureIsAccessible();
		}

		void ICoreEnumerable.InitializeEnumerator(ref Int32 dataStamp, ref Object data)
		{
			dataStamp = version;
		}

		bool ICoreEnumerable.ValidateEnumerator(Int32 dataStamp, Object data)
		{
			return dataStamp == version;
		}

		int ICoreEnumerable.CoreCount
		{
			get { return CoreCount; }
		}

		KeyValuePair<TimeFrame, Double?> ICoreEnumerable<KeyValuePair<TimeFrame, Double?>>.CoreGetAt(Int32 position)
		{
			return dataBuffer.DiscreteRates.GetAt(position);
		}

		#endregion

		ref StandardRateDefinitionOverrideDataBuffer dataBuffer
		{
			// The buffer is returned by reference, so changes made through this property affect
			// the definition's own buffer instead of a copy.
			get { return ref Definition.dataBuffer; }
		}

		#region implementation of 'IRateSource'

		IRateProvider IRateSource.Provider
		{
			get { return Definition.Provider; }
		}

		#endregion

		Workspace.SynchronizationScope OpenSynchronizationScope()
		{
			return Definition.OpenSynchronizationScope();
		}

		/// <summary>
		/// If the accessibility check throws, the scope is exited before rethrowing, so a failed
		/// check never leaves the synchronization scope held.
		/// </summary>
		Workspace.SynchronizationScope OpenAccessibleScope()
		{
			var scope = OpenSynchronizationScope();
			try
			{
				EnsureIsAccessible();
				return scope;
			}
			catch
			{
				scope.Exit();
				throw;
			}
		}

		void EnsureIsAccessible()
		{
			Parent.EnsureIsAccessible();
			EnsureIsDefined();
		}

		void EnsureCanModify()
		{
			Parent.EnsureIsEditing();
			EnsureIsDefined();
		}

		void EnsureIsDefined()
		{
			Parent.EnsureStateCondition(!CoreIsUndefined());
		}

		bool CoreIsUndefined()
		{
			return Definition.CoreIsUndefined();
		}

		static StandardRateOverrideDefinition.Properties.DiscreteRateProperty GetDescriptor(TimeFrame period)
		{
			return StandardRateOverrideDefinition.Properties.DiscreteRateProperty.GetDescriptor(period);
		}

		#region internals

		internal TimeUnit InternalTimescale
		{
			get { return Definition.InternalTimescale; }
		}

		internal int CoreCount
		{
			get { return dataBuffer.DiscreteRates.Count; }
		}

		internal void ContentChanged()
		{
			version++;
		}

		internal void UpdateContent(Data.Core.DataContainer<Data.Core.DTO.DiscreteRateData> sourceSet)
		{
			var timescale = InternalTimescale;

			ref var discreteRates = ref dataBuffer.DiscreteRates;
			// The existing content is replaced as a whole, and each source period is converted to
			// the internal timescale.
			discreteRates.Clear();
			discreteRates.EnsureCapacity(sourceSet.Count);
			foreach (var source in sourceSet)
				discreteRates.Add(source.Period.ToTimeFrame(timescale), source.Value);

			// The version is raised after the rebuild, so enumerators opened before the reload
			// stop being valid.
			ContentChanged();
		}

		#endregion
	}
}
