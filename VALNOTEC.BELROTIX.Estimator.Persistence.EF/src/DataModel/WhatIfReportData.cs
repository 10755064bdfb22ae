/*
 * Stores one what-if report for a proposal as a string payload, with a byte-coded type and an
 * integer version.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
	public class WhatIfReportData
	{
		public Guid Id { get; set; }
        public byte Type { get; set; }
        public int Version { get; set; }
		public Guid ProposalDataId { get; set; }
		public string Data { get; set; }
        public ProposalData ProposalData { get; set; }
	}
}
