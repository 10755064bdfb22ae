using System;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// The log of one run of an archive job, written by the data server: who ran it, when, and
    /// whether it met errors. Logs are only read and deleted, never edited.
    /// </summary>
    public sealed class ArchiveJobLog : BusinessEntity<Workspace, ArchiveJobLogCollection, ArchiveJobLog, ArchiveJobLogData, ArchiveJobLogDataBuffer, BOEditContext<ArchiveJobLogDataBuffer>>.BMObject
    {
        private ArchiveJobLog()
        {
        }

        protected override void UpdateContent(ArchiveJobLogData source)
        {
            if (source.dataFlags[CoreDataFlags.Master])
            {
                dataBuffer.JobName = source.JobName;
                dataBuffer.JobDescription = source.JobDescription;
                dataBuffer.ExecutedBy = source.ExecutedBy;
                dataBuffer.StartTime = source.StartTime;
                dataBuffer.EndTime = source.EndTime;
                dataBuffer.HasErrors = source.HasErrors;
            }
        }

        protected override void PushContent(ArchiveJobLogData target)
        {
            if (target.dataFlags[CoreDataFlags.Master])
            {
                target.JobName = dataBuffer.JobName;
                target.JobDescription = dataBuffer.JobDescription;
                target.ExecutedBy = dataBuffer.ExecutedBy;
                target.StartTime = dataBuffer.StartTime.GetValueOrDefault();
                target.EndTime = dataBuffer.EndTime.GetValueOrDefault();
                target.HasErrors = dataBuffer.HasErrors;
            }
        }

        protected override BOValidationRule[] GetValidationRules()
        {
            return Array<BOValidationRule>.Empty;
        }

        public string JobName => Read(() => dataBuffer.JobName);

        public string JobDescription => Read(() => dataBuffer.JobDescription);

        public string ExecutedBy => Read(() => dataBuffer.ExecutedBy);

        public DateTime? StartTime => Read(() => dataBuffer.StartTime);

        public DateTime? EndTime => Read(() => dataBuffer.EndTime);

        public bool HasErrors => Read(() => dataBuffer.HasErrors);

        private T Read<T>(Func<T> value)
        {
            using (OpenAccessibleScope())
            {
                return value();
            }
        }
    }
}
