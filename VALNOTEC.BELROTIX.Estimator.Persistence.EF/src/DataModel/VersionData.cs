/*
 * Records an integer version number with its timestamp and user, both held as plain strings.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
	public class VersionData
	{
		public Guid Id { get; set; }
		public int Version { get; set; }
		public string Timestamp { get; set; }
		public string User { get; set; }
	}
}
