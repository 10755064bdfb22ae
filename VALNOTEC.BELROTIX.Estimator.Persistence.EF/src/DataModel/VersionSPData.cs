/*
 * Same shape as VersionData: an id, an integer version, and a string timestamp and user.
 */
using System;
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
	public class VersionSPData
	{
		public Guid Id { get; set; }
		public int Version { get; set; }
		public string Timestamp { get; set; }
		public string User { get; set; }
	}
}
