/*
 * User profile as returned by the service, with contact fields, numeric counters and hospital and
 * department strings; among value-type members only Brith is nullable.
 */
using System;

namespace VALNOTEC.Core.Models
{
    /// <summary>
    /// 用户基本信息返回
    /// </summary>
    public class ProfileInfoResponse
    {
        public string UserId { get; set; }

        public string NickName { get; set; }

        public string Email { get; set; }

        public string Mobile { get; set; }

        /// <summary>
        /// Kept as a raw int; no mapping to named values is done here.
        /// </summary>
        public int Sex { get; set; }

        public string Avatar { get; set; }

        /// <summary>
        /// A missing or null value stays null instead of becoming DateTime.MinValue.
        /// </summary>
        public DateTime? Brith { get; set; }

        public string Sign { get; set; }

        public bool ImType { get; set; }

        public bool Diagnose { get; set; }

        public double Weight { get; set; }

        public int Authen { get; set; }

        public int Score { get; set; }

        public double TalkTime { get; set; }

        /// <summary>
        /// 用户医院
        /// </summary>
        public string Hospital { get; set; }

        /// <summary>
        /// 用户科室
        /// </summary>
        public string UserOrganize { get; set; }
    }
}
