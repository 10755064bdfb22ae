using System;

namespace VALNOTEC.Core.Collections
{
    /// <summary>
    /// A range of indices from Start up to, but not including, End.
    /// </summary>
    [Serializable]
    public struct IndexRange
    {
        public readonly int Start;
        public readonly int End;

        public IndexRange(int start, int end)
        {
            if (end < start)
                throw new ArgumentOutOfRangeException(nameof(end));
            this.Start = start;
            this.End = end;
        }

        public int Length => End - Start;
    }
}
