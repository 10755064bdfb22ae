/*
 * Notes with attachments owned by a material cost source. The class gives the base notes model its
 * update command and large-object category, and it implements copying. The public CopyTo overloads
 * hand off to DoCopyTo. The explicit processor copies only when content is requested: it checks
 * the copy context, exports this note's data, prepares the attachments as a copy and imports the
 * data into the target.
 */
using System;
using System.Collections.Generic;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;


namespace VALNOTEC.ProPricer.Model {


	public sealed class MaterialCostSourceNotes : Model.Core.EntityModels.NotesWithAttachments<IMaterialCostSource, MaterialCostSourceNotes>, ICopyable<MaterialCostSourceNotes>, ICopyProcessor<MaterialCostSourceNotes, CopyOptions> {

		internal MaterialCostSourceNotes () {
		}


		#region NotesWithAttachments Override


		internal override Modification GetUpdateCommand(NotesWithAttachmentsData data) {
			// The update command is keyed by this notes object's id.
			return new Modification.NotesWithAttachmentsUpdate<MaterialCostSourceNotes, MaterialCostSource, MaterialCostSourceData>(id, data);
		}

		internal override LobCategory GetLobCategory() {
			return LobCategory.MaterialCostSourceNotes;
		}


		#endregion


		#region Copy


		public void CopyTo (MaterialCostSourceNotes target) {
			Core.Extensions.DoCopyTo<MaterialCostSourceNotes, CopyOptions>(this, target, CopyOptions.Default);
		}

		public void CopyTo (MaterialCostSourceNotes target, CopyOptions options) {
			Core.Extensions.DoCopyTo<MaterialCostSourceNotes, CopyOptions>(this, target, options);
		}

		void ICopyProcessor<MaterialCostSourceNotes, CopyOptions>.CopyTo (MaterialCostSourceNotes target, CopyOptions options) {
			// With Content off, the target is left untouched.
			if (!options.Content) {
				return;
			}
			CopyUtils.EnsureCorrectContext<MaterialCostSourceNotes>(General.Extensions.GetService<TaskCopyOperation>(target.editContext), this, target);
			var data = ExportContent();
			// The exported attachments are prepared for copying before the target imports them.
			data.Attachments.InitializeCopy();
			target.ImportContent(data, CoreDataFlags.None);
		}


		#endregion
	}


}
