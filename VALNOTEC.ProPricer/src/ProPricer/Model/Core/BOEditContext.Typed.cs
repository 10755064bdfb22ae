/*
 * Gives the edit context a typed original data buffer; the base class's OriginalDataBuffer reads
 * and writes this field through the sealed override, which casts each assigned value.
 */
namespace VALNOTEC.ProPricer.Model.Core
{
    public class BOEditContext<TDataBuffer> : BOEditContext
        where TDataBuffer : BODataBuffer
    {
        private TDataBuffer originalDataBuffer;

        internal BOEditContext() { }

        internal new TDataBuffer OriginalDataBuffer => originalDataBuffer;

        protected sealed override BODataBuffer OriginalDataBufferCore
        {
            get => originalDataBuffer;
            set => originalDataBuffer = (TDataBuffer)value;
        }
    }
}
