/*
 * Version record mapped from camelCase JSON names via JsonProperty; the numeric, date and status
 * members are nullable, so absent fields stay null.
 */
using System;
using Newtonsoft.Json;

namespace VALNOTEC.Core.Models
{
    /// <summary>
    /// 版本信息返回
    /// </summary>
    public class VersionResponse
    {
        [JsonProperty("code")]
        public long? Code { get; set; }

        [JsonProperty("content")]
        public string Content { get; set; }

        [JsonProperty("creationTime")]
        public DateTime? CreationTime { get; set; }

        [JsonProperty("downloadUrl")]
        public string DownloadUrl { get; set; }

        [JsonProperty("fileMd5")]
        public string FileMd5 { get; set; }

        [JsonProperty("fileSize")]
        public long? FileSize { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// A nullable enum, so a missing status deserializes to null rather than the enum's zero
        /// value.
        /// </summary>
        [JsonProperty("status")]
        public UpdateStatusEnum? Status { get; set; }
    }
}
