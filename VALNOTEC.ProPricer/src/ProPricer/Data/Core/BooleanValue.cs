using System;

namespace VALNOTEC.ProPricer.Data.Core
{
    /// <summary>
    /// A yes/no answer of a server function.
    /// </summary>
    [Serializable]
    public struct BooleanValue : IDataUnit
    {
        private bool value;

        public BooleanValue(bool value)
        {
            this.value = value;
        }

        public bool Value => value;

        public static implicit operator BooleanValue(bool value) => new BooleanValue(value);

        public static explicit operator bool(BooleanValue value) => value.value;

        void IDataUnit.WriteContent(DataUnitWriter writer)
        {
            writer.Write(value);
        }

        void IDataUnit.ReadContent(DataUnitReader reader)
        {
            reader.Read(out value);
        }
    }
}
