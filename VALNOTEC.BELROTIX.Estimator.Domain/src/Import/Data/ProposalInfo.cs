/*
 * Holds the core proposal record from an import: name, version, description, duration, start, end
 * and due dates, lock flag, timescale and fiscal-year settings. It is built only through the
 * nested Factory and cannot be changed afterwards.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public sealed class ProposalInfo : BaseInfo
    {
        private ProposalInfo(Guid id, string name, string version, string description, int duration, DateTime startDate, DateTime endDate, DateTime dueDate, bool isLocked, byte timescale, byte fiscalStartMonth, byte fiscalYearDefinition, byte dateType)
            : base(id)
        {
            // Name and version are required and throw ArgumentNullException when null, though
            // empty strings pass; description may be null.
            Name = name ?? throw new ArgumentNullException("name");
            Version = version ?? throw new ArgumentNullException("version");
            Description = description;
            // Duration is not compared with the dates, and an end date before the start date is
            // stored as given.
            Duration = duration;
            StartDate = startDate;
            EndDate = endDate;
            DueDate = dueDate;
            IsLocked = isLocked;
            Timescale = timescale;
            FiscalStartMonth = fiscalStartMonth;
            FiscalYearDefinition = fiscalYearDefinition;
            DateType = dateType;
        }

        public string Name { get; private set; }
        public string Version { get; private set; }
        public string Description { get; private set; }
        public int Duration { get; private set; }
        public DateTime StartDate { get; private set; }
        public DateTime EndDate { get; private set; }
        public DateTime DueDate { get; private set; }
        public bool IsLocked { get; private set; }
        public byte Timescale { get; private set; }
        public byte FiscalStartMonth { get; private set; }
        public byte FiscalYearDefinition { get; private set; }
        public byte DateType { get; private set; }

        public static class Factory
        {
            public static ProposalInfo Create(Guid id, string name, string version, string description, int duration, DateTime startDate, DateTime endDate, DateTime dueDate, bool isLocked, byte timescale, byte fiscalStartMonth, byte fiscalYearDefinition, byte dateType)
            {
                return new ProposalInfo(id, name, version, description, duration, startDate, endDate, dueDate, isLocked, timescale, fiscalStartMonth, fiscalYearDefinition, dateType);
            }
        }
    }
}
