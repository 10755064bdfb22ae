/*
 * Names a real-time data source by a Guid and a name, and bases equality and hashing on the name
 * alone.
 */
using System;

namespace VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Source
{
    public class RealTimeDataSource : IEquatable<RealTimeDataSource>
    {
        public RealTimeDataSource(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        public Guid Id { get; private set; }
        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as RealTimeDataSource);
        }

        /// <summary>
        /// The Id plays no part in equality, so two sources with different Ids are equal whenever
        /// StringUtils.IsCultureMatch accepts their names.
        /// </summary>
        public bool Equals(RealTimeDataSource other)
        {
            if (other == null)
            {
                return false;
            }
            return StringUtils.IsCultureMatch(this.Name, other.Name);
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }
    }
}
