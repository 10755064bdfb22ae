/*
 * Holds CER table copy settings: a flag for copying elements, an optional per-element filter
 * predicate, and a shared default instance.
 */
using System;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Operations
{
	public class CerTableCopyOptions : CopyOptions
	{
		public bool Elements = true;
		public Func<CerTableElement, bool> ElementFilter;

		public CerTableCopyOptions()
		{ }

		public static readonly CerTableCopyOptions Default = new CerTableCopyOptions();
	}
}
