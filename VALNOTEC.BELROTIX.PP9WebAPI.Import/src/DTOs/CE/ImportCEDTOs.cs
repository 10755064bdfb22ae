/*
 * Shapes the field and WBS element lists returned by the resource-field, summary-field and
 * WBS-element responses; each entry inherits its Guid Id from BaseDTO, and every member except
 * ParentName and TaskIds must be present when read.
 */
using System;
using System.Runtime.Serialization;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Import.DTOs.CE
{
    [DataContract]
    public class ResourceFieldDTO : BaseDTO
    {
        [DataMember(IsRequired = true)]
        public string Name;
        [DataMember(IsRequired = true)]
        public bool IsGlobal;
    }

    [DataContract]
    public class SummaryFieldDTO : BaseDTO
    {
        [DataMember(IsRequired = true)]
        public string Name;
        [DataMember(IsRequired = true)]
        public string DataType;
        [DataMember(IsRequired = true)]
        public bool Required;
    }

    [DataContract]
    public class WBSElementDTO : BaseDTO
    {
        [DataMember(IsRequired = true)]
        public string Name;
        [DataMember(IsRequired = true)]
        public string Description;
        [DataMember(IsRequired = true)]
        public string ValueType;
        [DataMember(IsRequired = false)]
        public string ParentName;

        /// <summary>
        /// Optional, so an element may arrive without a task list and leave this field null; check
        /// before iterating.
        /// </summary>
        [DataMember(IsRequired = false)]
        public Guid[] TaskIds;
    }
}
