using System;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.EntityModels {
	/// <summary>
	/// Adds a typed data buffer and edit context to the FWP form base so that modification can be
	/// detected by comparing buffers.
	/// </summary>
	public abstract class FWPFormInfo<TParent, TObject, TDataBuffer>
		: FWPFormInfo<TParent, TObject>
		where TParent : VALNOTEC.ProPricer.Model.General.BusinessEntity
		where TObject : FWPFormInfo<TParent, TObject>
		where TDataBuffer : FWPFormInfoDataBuffer {
		
		/// <summary>
		/// Initializes a new instance of the <see cref="FWPFormInfo{TParent, TObject, TDataBuffer}"/> class.
		/// </summary>
		private protected FWPFormInfo() {
		}

		protected TDataBuffer dataBuffer;

		/// <summary>
		/// Gets the current data buffer.
		/// </summary>
		internal TDataBuffer DataBuffer {
			get { return dataBuffer; }
		}

		protected override BODataBuffer CreateDataBuffer() {
			return DefaultFactory<TDataBuffer>.CreateInstance();
		}
		protected sealed override BODataBuffer GetDataBuffer() {
			return dataBuffer;
		}
		protected sealed override void SetDataBuffer(BODataBuffer value) {
			// The cast throws if the base hands in a buffer of another type; CreateDataBuffer
			// always produces TDataBuffer.
			dataBuffer = (TDataBuffer)value;
		}

		protected BOEditContext<TDataBuffer> editContext;

		/// <summary>
		/// Gets the current edit context.
		/// </summary>
		internal BOEditContext<TDataBuffer> EditContext {
			get { return editContext; }
		}

		protected sealed override BOEditContext CreateEditContext() {
			return DefaultFactory<BOEditContext<TDataBuffer>>.CreateInstance();
		}
		protected sealed override BOEditContext GetEditContext() {
			return editContext;
		}
		protected override void SetEditContext(BOEditContext value) {
			// The cast throws if the context is not BOEditContext of TDataBuffer.
			editContext = (BOEditContext<TDataBuffer>)value;
		}

		protected sealed override bool IsDataModified() {
			// The object counts as modified whenever the current buffer differs from the buffer
			// captured when editing began; editContext must be set first.
			return !DataEquals(dataBuffer, editContext.OriginalDataBuffer);
		}

		/// <summary>
		/// Determines whether the specified data buffers are equal.
		/// </summary>
		/// <param name="x">The x data buffer.</param>
		/// <param name="y">The y data buffer.</param>
		/// <returns>true if the specified data buffers are equal</returns>
		bool DataEquals(TDataBuffer x, TDataBuffer y) {
			// The line item field is compared by reference, not by value, so swapping in an equal
			// but different instance counts as a change. Subclasses compare their own fields in
			// DataEqualsCore.
			return ReferenceEquals(x.LineItemField, y.LineItemField) && x.LineItemValues.Equals(y.LineItemValues) && DataEqualsCore(x, y);
		}

		protected abstract bool DataEqualsCore(TDataBuffer x, TDataBuffer y);
	}
}
