/*
 * Presents the discrete rates held in a StandardRateDefinition's data buffer as an indexable,
 * enumerable collection keyed by TimeFrame. Reads take the definition's synchronization scope, and
 * Count, the int indexer and enumeration also first check that the parent is accessible and the
 * definition defined. Clear requires the parent to be in edit mode. UpdateContent rebuilds the
 * buffer from loaded data and bumps a version counter, which open enumerators compare against to
 * detect that the content changed under them.
 */
namespace VALNOTEC.ProPricer.Model {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;
	using VALNOTEC.Core.Collections;
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using VALNOTEC.ProPricer.General;
	using VALNOTEC.ProPricer.Model.Core.DataBuffers;
	using VALNOTEC.ProPricer.Model.General;
	using VALNOTEC.ProPricer.Model.General.Rules;

	[DebuggerDisplay("Count = {InternalCount}")]
	public sealed partial class DiscreteRateCollection : ICountProvider, IReadOnlyCollection<KeyValuePair<TimeFrame, double?>>, ICoreEnumerable<KeyValuePair<TimeFrame, double?>>, ITimescaleProvider, IRateSource {
		/// <summary>
		/// Incremented by ContentChanged; an enumerator captures it when it starts and stays valid
		/// only while the value still matches.
		/// </summary>
		private int version;

		internal DiscreteRateCollection(StandardRateDefinition definition) {
			this.Definition = definition;
		}

		public bool IsAccessible() {
			using(var scope = OpenSynchronizationScope())
				return Parent.IsAccessible() && !this.CoreIsUndefined();
		}

		public bool IsDisposed() => Parent.IsDisposed();

		/// <summary>
		/// Exact negation of IsAccessible: true when the parent is inaccessible or the definition
		/// is undefined.
		/// </summary>
		public bool IsUndefined() {
			using(var scope = OpenSynchronizationScope())
				return !Parent.IsAccessible() || this.CoreIsUndefined();
		}

		public StandardRateDefinition Definition { get; }

		public BusinessObject Parent => this.Definition.Parent;

		public TimeUnit Timescale => this.Definition.Timescale;

		public int Count {
			get {
				using(var scope = OpenAccessibleScope())
					return CoreCount;
			}
		}

		/// <summary>
		/// Reads and writes go through the DiscreteRateProperty descriptor for the period, applied
		/// to the definition, rather than touching the buffer directly.
		/// </summary>
		public double? this[TimeFrame period] {
			get => GetDescriptor(period).GetNullableValue(this.Definition);
			set => GetDescriptor(period).SetNullableValue(this.Definition, value);
		}

		/// <summary>
		/// Positional access in buffer order; fails inside OpenAccessibleScope when the parent is
		/// inaccessible or the definition is undefined.
		/// </summary>
		public KeyValuePair<TimeFrame, double?> this[int index] {
			get {
				using(var scope = OpenAccessibleScope())
					return this.dataBuffer.DiscreteRates.GetAt(index);
			}
		}

		public void Clear() {
			using(OpenSynchronizationScope()) {
				this.EnsureCanModify();
				this.Definition.ClearDiscreteRates();
			}
		}

		public void Clear(TimePeriod period) {
			using(OpenSynchronizationScope()) {
				this.EnsureCanModify();
				this.Definition.ClearDiscreteRates(period);
			}
		}

		/// <summary>
		/// Returned by ref so callers such as UpdateContent work in place on the buffer field
		/// stored in the definition.
		/// </summary>
		private ref StandardRateDefinitionDataBuffer dataBuffer => ref Definition.dataBuffer;

		public CoreEnumerator<KeyValuePair<TimeFrame, double?>> GetEnumerator() => CoreEnumerable.GetSafeEnumerator(this);

		IEnumerator<KeyValuePair<TimeFrame, double?>> IEnumerable<KeyValuePair<TimeFrame, double?>>.GetEnumerator() => GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		Workspace.SynchronizationScope ICoreEnumerable.OpenSynchronizationScope() => OpenSynchronizationScope();

		void ICoreEnumerable.EnsureIsAccessible() => EnsureIsAccessible();

		void ICoreEnumerable.InitializeEnumerator(ref int dataStamp, ref object data) => dataStamp = this.version;

		bool ICoreEnumerable.ValidateEnumerator(int dataStamp, object data) => dataStamp == this.version;

		int ICoreEnumerable.CoreCount => this.CoreCount;

		KeyValuePair<TimeFrame, double?> ICoreEnumerable<KeyValuePair<TimeFrame, double?>>.CoreGetAt(int position) => this.dataBuffer.DiscreteRates.GetAt(position);

		IRateProvider IRateSource.Provider => this.Definition.Provider;

		private Workspace.SynchronizationScope OpenSynchronizationScope() => this.Definition.OpenSynchronizationScope();

		/// <summary>
		/// On success the caller owns the returned scope and must dispose it; if the access check
		/// throws, the scope is exited here before rethrowing so it is not left held.
		/// </summary>
		private Workspace.SynchronizationScope OpenAccessibleScope() {
			var scope = this.OpenSynchronizationScope();

			try {
				this.EnsureIsAccessible();
				return scope;
			}
			catch {
				scope.Exit();
				throw;
			}
		}

		private void EnsureIsAccessible() {
			this.Parent.EnsureIsAccessible();
			this.EnsureIsDefined();
		}

		private void EnsureCanModify() {
			this.Parent.EnsureIsEditing();
			this.EnsureIsDefined();
		}

		private void EnsureIsDefined()
			=> this.Parent.EnsureStateCondition(!this.CoreIsUndefined());

		private bool CoreIsUndefined() => this.Definition.CoreIsUndefined();

		private static StandardRateDefinition.Properties.DiscreteRateProperty GetDescriptor(TimeFrame period) => StandardRateDefinition.Properties.DiscreteRateProperty.GetDescriptor(period);
	}

	public sealed partial class DiscreteRateCollection {
		internal TimeUnit InternalTimescale => this.Definition.InternalTimescale;

		internal int CoreCount => this.dataBuffer.DiscreteRates.Count;

		internal void ContentChanged() => this.version++;

		/// <summary>
		/// Replaces every rate: each period in sourceSet becomes a TimeFrame in the internal
		/// timescale, and the version is then bumped so enumerators started before the reload stop
		/// validating.
		/// </summary>
		internal void UpdateContent(DataContainer<DiscreteRateData> sourceSet) {
			var timescale = InternalTimescale;

			// Ref local, so Clear and Add act on the buffer's own field.
			ref var rates = ref this.dataBuffer.DiscreteRates;
			rates.Clear();
			rates.EnsureCapacity(sourceSet.Count);

			foreach(var setData in sourceSet)
				rates.Add(setData.Period.ToTimeFrame(timescale), setData.Value);

			ContentChanged();
		}
	}
}
