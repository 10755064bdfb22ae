/*
 * Entity data for note text with attachments, where separate flags mark whether the text and the
 * attachment collection are loaded and therefore serialized.
 */
using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	public class NotesWithAttachmentsData : CoreEntityData
	{
		internal bool HasText;
		internal NText Text;
		internal AttachmentCollectionData Attachments;

		internal NotesWithAttachmentsData()
		{
			// INTERNAL
		}

		/// <summary>
		/// HasText is always taken from other; Text and Attachments change only where other has
		/// them loaded. Attachments present on both sides are merged; otherwise other's collection
		/// is taken and the flag is set.
		/// </summary>
		internal void Merge(NotesWithAttachmentsData other)
		{
			HasText = other.HasText;

			if (other.dataFlags[CoreDataFlags.Master1])
			{
				dataFlags[CoreDataFlags.Master1] = true;
				Text = other.Text;
			}

			if (other.dataFlags[CoreDataFlags.Master2])
			{
				if (dataFlags[CoreDataFlags.Master2])
				{
					Attachments.Merge(other.Attachments);
				}
				else
				{
					dataFlags[CoreDataFlags.Master2] = true;
					Attachments = other.Attachments;
				}
			}
		}

		#region Protected Methods

		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);

			writer.Write(HasText);

			if (dataFlags[CoreDataFlags.Master1])
			{
				writer.Write((string)Text);
			}

			if (dataFlags[CoreDataFlags.Master2])
			{
				DataUnitSerializer.Write(writer, Attachments);
			}
		}

		/// <summary>
		/// Reads only the sections whose flags are set, so the flags must match those used when
		/// writing.
		/// </summary>
		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);

			reader.Read(out HasText);

			if (dataFlags[CoreDataFlags.Master1])
			{
				DataUnitSerializer.Read(reader, out Text);
			}

			if (dataFlags[CoreDataFlags.Master2])
			{
				DataUnitSerializer.Read(reader, out Attachments);
			}
		}

		#endregion
	}
}
