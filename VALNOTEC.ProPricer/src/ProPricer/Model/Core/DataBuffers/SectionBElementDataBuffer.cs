/*
 * Holds a section B element's four data fields: UpdateContent copies them in from a
 * SectionBElementData, PushContent writes them back into one, and DataEquals compares two buffers
 * field by field.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    public sealed class SectionBElementDataBuffer : BODataBuffer
    {
        internal SectionBInfoContractType ContractType;
        internal string Comments;
        internal int Quantity;
        internal string Unit;

        /// <summary>
        /// Private, so code outside this class cannot create a buffer with new.
        /// </summary>
        private SectionBElementDataBuffer()
        {
        }

        internal new SectionBElement Owner
        {
            // Casts the base owner, which throws InvalidCastException if it is not a
            // SectionBElement.
            get { return (SectionBElement)base.Owner; }
        }

        internal void UpdateContent(SectionBElementData source)
        {
            this.ContractType = source.ContractType;
            this.Comments = source.Comments;
            this.Quantity = source.Quantity;
            this.Unit = source.Unit;
        }

        internal void PushContent(SectionBElementData target)
        {
            target.ContractType = this.ContractType;
            target.Comments = this.Comments;
            target.Quantity = this.Quantity;
            target.Unit = this.Unit;
        }

        internal bool DataEquals(SectionBElementDataBuffer other)
        {
            // String fields compare by value, so equal texts in separate instances count as equal.
            return other.ContractType == this.ContractType
                && other.Comments == this.Comments
                && other.Quantity == this.Quantity
                && other.Unit == this.Unit;
        }
    }
}
