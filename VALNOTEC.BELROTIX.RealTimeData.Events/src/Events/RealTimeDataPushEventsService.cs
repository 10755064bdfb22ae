/*
 * Turns change notifications into event envelopes and pushes them to subscribers of a named
 * source. Each public On*Async method forwards to a virtual core method. The core method builds an
 * action-specific payload through an overridable Get*Dto method and hands it to SendOutgoingData.
 * SendOutgoingData resolves the source by name, takes the current session, wraps everything in an
 * EventDto and awaits the push. Subclasses can change payload shapes by overriding the Get*Dto or
 * core methods.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.RealTimeData.Events.Dto;
using VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Services;
using VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Source;

namespace VALNOTEC.BELROTIX.RealTimeData.Events
{
    public class RealTimeDataPushEventsService
    {
        public RealTimeDataPushEventsService(ISourceSubscriptionOutgoingDataService pushService,
            IRealTimeDataSourceRepository sourceRepository,
            ISessionProvider sessionProvider)
        {
            this.pushService = pushService;
            this.sourceRepository = sourceRepository;
            this.sessionProvider = sessionProvider;
        }

        public async Task OnAddAsync(RealTimeDataEventInfo info)
        {
            await OnAddCoreAsync(info);
        }

        public async Task OnDeleteAsync(RealTimeDataEventInfo info)
        {
            await OnDeleteCoreAsync(info);
        }

        public async Task OnUpdateAsync(RealTimeDataEventInfo info)
        {
            await OnUpdateCoreAsync(info);
        }

        public async Task OnDeleteBatchAsync(RealTimeDataEventInfo info)
        {
            await OnDeleteBatchCoreAsync(info);
        }

        protected virtual async Task OnAddCoreAsync(RealTimeDataEventInfo info)
        {
            await SendOutgoingData(RealTimeDataEventAction.Add, info, GetAddDto(info));
        }

        protected virtual async Task OnDeleteCoreAsync(RealTimeDataEventInfo info)
        {
            await SendOutgoingData(RealTimeDataEventAction.Delete, info, GetDeleteDto(info));
        }

        protected virtual async Task OnUpdateCoreAsync(RealTimeDataEventInfo info)
        {
            await SendOutgoingData(RealTimeDataEventAction.Update, info, GetUpdateDto(info));
        }

        /// <summary>
        /// Sends action Delete, the same as a single delete, so receivers tell the two apart by the
        /// envelope's Type, taken from info.Type.
        /// </summary>
        protected virtual async Task OnDeleteBatchCoreAsync(RealTimeDataEventInfo info)
        {
            await SendOutgoingData(RealTimeDataEventAction.Delete, info, GetDeleteBatchDto(info));
        }

        protected virtual object GetAddDto(RealTimeDataEventInfo info)
        {
            return info.Data;
        }

        /// <summary>
        /// A non-null Data takes priority over TargetId. Otherwise the body is only { Id = TargetId
        /// }, which is Guid.Empty when no target id was given.
        /// </summary>
        protected virtual object GetDeleteDto(RealTimeDataEventInfo info)
        {
            if (info.Data != null) return info.Data;
            return new DeleteEventDataDto
            {
                Id = info.TargetId
            };
        }

        protected virtual object GetUpdateDto(RealTimeDataEventInfo info)
        {
            return new UpdateEventDataDto
            {
                Id = info.TargetId,
                Item = info.Data
            };
        }

        protected virtual object GetDeleteBatchDto(RealTimeDataEventInfo info)
        {
            var dto = new DeleteBatchEventDataDto<DeleteEventDataDto>();

            // If Data is not a DeleteBatchInfo, returns Data itself, or an empty DTO whose Items
            // is null when Data is null.
            var deleteBatch = info.Data as DeleteBatchInfo;
            if (deleteBatch == null) return info.Data ?? dto;

            // Select is lazy, so entries are built when Items is enumerated, as during
            // serialization. For example, two targets produce two entries carrying their ids.
            dto.Items = deleteBatch.DeletedItems
                .Select(i => new DeleteEventDataDto
                {
                    Id = i.TargetId
                });

            return dto;
        }

        protected T Cast<T>(object info)
            where T : class
        {
            return (info as T);
        }

        protected async Task SendOutgoingData(RealTimeDataEventAction action, RealTimeDataEventInfo info, object data)
        {
            // CreateDto reads source.Name, so info.Source must resolve to a source.
            var source = sourceRepository.GetSourceByName(info.Source);
            var session = sessionProvider.GetSession();
            var dto = CreateDto(action, source, info.SourceId, session, info.Type, data);

            // Pushes with the resolved source and the caller's SourceId, which is null when the
            // event was built without one.
            await pushService.Push(source, info.SourceId, dto);
        }

        #region instance fields

        private readonly ISourceSubscriptionOutgoingDataService pushService;
        private readonly IRealTimeDataSourceRepository sourceRepository;
        private readonly ISessionProvider sessionProvider;

        #endregion

        #region instance methods

        private EventDto CreateDto(RealTimeDataEventAction action, RealTimeDataSource source, string sourceId, Guid session, RealTimeDataEventType type, object data) 
        {
            return new EventDto
            {
                Session = session,
                Action = action.ToString(),
                Source = source.Name,
                SourceId = sourceId,
                Type = type.ToString(),
                Data = data
            };
        }

        #endregion
    }
}
