/*
 * Holds a page of case comments: Items carries each comment with its author profile, optional
 * ThumbTackId, content and creation time, and TotalCount is a float.
 */
using System;

namespace VALNOTEC.Core.Models.Dto
{
    public class PatientcaseCommentDto
    {
        public CommentItem[] Items { get; set; }

        public float TotalCount { get; set; }
    }

    public class CommentItem
    {
        public Guid PatientcaseId { get; set; }

        public Guid? ThumbTackId { get; set; }

        public ProfileInfoResponse User { get; set; }

        public string Content { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
