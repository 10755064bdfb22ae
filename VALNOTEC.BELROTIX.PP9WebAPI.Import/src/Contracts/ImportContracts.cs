/*
 * Defines the wire shapes for the import operations: every request derives from ImportRequest and
 * so carries the connection info plus its own inputs as raw byte arrays, while every response
 * derives from BaseResponse and adds one optional DTO payload from the DTOs namespaces.
 * ImportProposalMappings and ImportFullProposalInfo describe structured inputs but are not members
 * of any request here, which carry byte[] Mappings and ImportInfo instead. A reader that enforces
 * IsRequired rejects a payload that lacks such a member.
 */
using VALNOTEC.BELROTIX.PP9WebAPI.Contracts;
using System;
using System.Runtime.Serialization;
namespace VALNOTEC.BELROTIX.PP9WebAPI.Import.Contracts
{
    /// <summary>
    /// Base of the import requests: they are data contracts, whose serializers read only data members, so the
    /// connection info they inherit from the plain ConnectionInfoRequest is declared again as one.
    /// </summary>
    [DataContract]
    public abstract class ImportRequest : ConnectionInfoRequest
    {
        /// <summary>
        /// The new modifier hides the base property rather than overriding it, and both accessors
        /// go through base.ConnectionInfo, so code holding the object as a ConnectionInfoRequest
        /// reads and writes the same value the serializer fills in.
        /// </summary>
        [DataMember]
        public new byte[] ConnectionInfo { get { return base.ConnectionInfo; } set { base.ConnectionInfo = value; } }
    }

    #region ImportProposal
    /// <summary>
    /// Abstract, so only derived maps such as CustomFieldMap are created; the Source Guid declared
    /// here is serialized as part of each derived map.
    /// </summary>
    [DataContract]
    public abstract class FieldMapSource
    {
        [DataMember]
        public Guid Source { get; set; }
    }
    [DataContract]
    public class CustomFieldMap:FieldMapSource
    {
        [DataMember]
        public Guid Target { get; set; }
    }

    [DataContract]
    public class ImportProposalMappings
    {
        /// <summary>
        /// The only required member of the mappings; the arrays and other values may be left out of
        /// a payload and then keep their type defaults, null for the arrays.
        /// </summary>
        [DataMember(IsRequired = true)]
        public Guid ProposalId { get; set; }
        [DataMember]
        public string TextLinkType { get; set; }
        [DataMember]
        public CustomFieldMap[] CustomTaskFields { get; set; }
        [DataMember]
        public CustomFieldMap[] CustomLocalResourceFields { get; set; }
        [DataMember]
        public CustomFieldMap[] CustomResourceFields { get; set; }
        [DataMember]
        public Guid WBSId { get; set; }
        [DataMember]
        public Guid[] Tasks { get; set; }
        [DataMember]
        public byte Timescale { get; set; }
        [DataMember]
        public byte DateType { get; set; }
    }
    [DataContract]
    public class ProposalRequest : ImportRequest
    {
        /// <summary>
        /// Required, so a request without it fails to deserialize; the contract fixes no layout for
        /// these bytes.
        /// </summary>
        [DataMember(IsRequired = true)]
        public byte[] Mappings { get; set; }
    }

    [DataContract]
    public class ProposalResponse : BaseResponse
    {
        /// <summary>
        /// Optional, so a response may arrive with no proposal at all and callers must handle null.
        /// </summary>
        [DataMember(IsRequired = false)]
        public DTOs.ImportDTO Proposal { get; set; }
    }
    #endregion

    #region ImportFullProposal
    [DataContract]
    public class ImportFullProposalInfo
    {
        [DataMember(IsRequired = true)]
        public Guid ProposalId { get; set; }
        [DataMember(IsRequired = true)]
        public Guid WBSId { get; set; }
        [DataMember(IsRequired = true)]
        public string Server { get; set; }
        /// <summary>
        /// A required bool must appear in the payload even when false, because omitting it is
        /// rejected rather than read as the default.
        /// </summary>
        [DataMember(IsRequired = true)]
        public bool IncludeEstimates { get; set; }
    }
    [DataContract]
    public class ImportFullProposalRequest : ImportRequest
    {
        [DataMember(IsRequired = true)]
        public byte[] ImportInfo { get; set; }
    }
    [DataContract]
    public class ImportFullProposalResponse : BaseResponse
    {
        [DataMember(IsRequired = false)]
        public DTOs.ImportFullProposalDTO Proposal { get; set; }
    }
    #endregion

    #region ProposalInfo
    [DataContract]
    public class ProposalInfoRequest : ImportRequest
    {
        /// <summary>
        /// Optional here and typed byte[], whereas the mapping and full-proposal types use a Guid
        /// ProposalId; the field and WBS element requests repeat this shape.
        /// </summary>
        [DataMember(IsRequired = false)]
        public byte[] ProposalId { get; set; }
    }

    [DataContract]
    public class ProposalInfoResponse : BaseResponse
    {
        [DataMember(IsRequired = false)]
        public DTOs.ProposalInfoDTO Info { get; set; }
    }

    #endregion

    #region ResourceFields
    [DataContract]
    public class ResourceFieldRequest:ImportRequest
    {
        [DataMember(IsRequired = false)]
        public byte[] ProposalId { get; set; }
    }

    [DataContract]
    public class ResourceFieldResponse : BaseResponse
    {
        [DataMember(IsRequired = false)]
        public DTOs.CE.ResourceFieldDTO[] ResourceFields { get; set; }
    }
    #endregion

    #region SummaryFields
    [DataContract]
    public class SummaryFieldRequest:ImportRequest
    {
        [DataMember(IsRequired = false)]
        public byte[] ProposalId { get; set; }
    }

    [DataContract]
    public class SummaryFieldResponse : BaseResponse
    {
        [DataMember(IsRequired = false)]
        public DTOs.CE.SummaryFieldDTO[] SummaryFields { get; set; }
    }
    #endregion

    #region WBSElement
    [DataContract]
    public class WBSElementRequest : ImportRequest
    {
        [DataMember(IsRequired = false)]
        public byte[] ProposalId { get; set; }
        [DataMember]
        public byte[] WBSId { get; set; }
    }

    [DataContract]
    public class WBSElementResponse : BaseResponse
    {
        [DataMember(IsRequired = false)]
        public DTOs.CE.WBSElementDTO[] WBSElements { get; set; }
    }
    #endregion
}
