/*
 * Copies one text template's content onto another template of the same type. Both public CopyTo
 * overloads hand off to DoCopyTo, the one-argument form passing CopyOptions.Default. The explicit
 * ICopyProcessor implementation exports this template's content and imports it into the target.
 */
using System;
using System.ServiceModel;
using System.Collections.Generic;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Core.Security;

namespace VALNOTEC.ProPricer.Model
{
	public sealed class BOETextTemplate : TextTemplateLibrary<BOETextTemplateLibrary, BOETextTemplate>.BMObject, ICopyProcessor<BOETextTemplate, CopyOptions>, ICopyable<BOETextTemplate>
	{
		private BOETextTemplate()
		{
		}

		#region Copy/MergeFrom/ICopyable/IMergable
		public void CopyTo(BOETextTemplate target)
		{
			this.DoCopyTo(target, CopyOptions.Default);
		}

		public void CopyTo(BOETextTemplate target, CopyOptions options)
		{
			this.DoCopyTo(target, options);
		}

		void ICopyProcessor<BOETextTemplate, CopyOptions>.CopyTo(BOETextTemplate target, CopyOptions options)
		{
			// With Content turned off nothing is copied, and the target keeps whatever content it
			// already had.
			if (!options.Content)
			{
				return;
			}

			// We want to be sure that the target is in the same component
			this.EnsureSameComponentContext(target);

			target.ImportContent(this.ExportContent());
		}
		#endregion //Copy/MergeFrom/ICopyable/IMergable
	}
}
