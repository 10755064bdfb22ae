/*
 * Holds one text element of a summary field, split into three flag-gated parts. Master carries the
 * task, value and title ids plus Flags. Master1 carries the text type and then either literal text
 * or a template id, depending on that type. Master2 carries the attachments. The nested Descriptor
 * gives the attachments member its flag and scope. Merge folds another instance's parts into this
 * one, and WriteContent and ReadContent follow the same part order and tests.
 */
using VALNOTEC.Core;
using System;
using System.Reflection;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	[DataDescriptorType(typeof(SummaryFieldTextElementData.Descriptor))]
	public sealed class SummaryFieldTextElementData : CoreEntityData
	{
		/// <summary>
		/// Overrides flag and scope lookup for a single member, resolved once from an expression
		/// selecting Attachments.Items. Every other member defers to the base descriptor.
		/// </summary>
		private sealed class Descriptor : DataDescriptor
		{
			private static readonly MemberInfo AttachmentsMember = VALNOTEC.Core.Linq.Member<SummaryFieldTextElementData, DataContainer<AttachmentData>>((SummaryFieldTextElementData data) => data.Attachments.Items);

			protected override CoreDataFlags? GetDataFlagsCore(MemberInfo member)
			{
				// Compares against the cached MemberInfo; a match gets Master2, and anything else
				// falls through to the base lookup.
				if (member == Descriptor.AttachmentsMember)
				{
					return new CoreDataFlags?(CoreDataFlags.Master2);
				}
				return base.GetDataFlagsCore(member);
			}

			protected override DataScope GetDataScopeCore(MemberInfo member)
			{
				// The same member is also given the Read scope. Both overrides must keep matching
				// it.
				if (member == Descriptor.AttachmentsMember)
				{
					return DataScope.Read;
				}
				return base.GetDataScopeCore(member);
			}
		}

		internal EntityId? TaskId;

		internal EntityId? ValueId;

		internal EntityId? TitleId;

		internal int Flags;

		/// <summary>
		/// Type carries both Master and Master1, and serialization tests the combined Master |
		/// Master1 flags before writing or reading it.
		/// </summary>
		[DataScope(DataScope.Read)]
		[DataFlags(CoreDataFlags.Master | CoreDataFlags.Master1)]
		internal TaskTextType Type;

		[DataScope(DataScope.Read)]
		[DataFlags(CoreDataFlags.Master1)]
		[Clob]
		internal NText Text;

		/// <summary>
		/// Mapped to the TextDataId column; holds the template reference used when Type is
		/// Template.
		/// </summary>
		[DataScope(DataScope.Read)]
		[DataColumnName("TextDataId")]
		[DataFlags(CoreDataFlags.Master1)]
		internal EntityId? TemplateId;

		internal AttachmentCollectionData Attachments;

		internal SummaryFieldTextElementData()
		{
		}

		/// <summary>
		/// For Master and Master1, the other instance's values overwrite this one's and the flag is
		/// set here too. For Master2, attachments are merged when both instances already hold them;
		/// otherwise the other collection is taken as is. Parts the other instance lacks are left
		/// unchanged.
		/// </summary>
		internal void Merge(SummaryFieldTextElementData other)
		{
			if (other.dataFlags[CoreDataFlags.Master])
			{
				this.dataFlags[CoreDataFlags.Master] = true;
				this.TaskId = other.TaskId;
				this.TitleId = other.TitleId;
				this.ValueId = other.ValueId;
			}
			if (other.dataFlags[CoreDataFlags.Master1])
			{
				this.dataFlags[CoreDataFlags.Master1] = true;
				this.Type = other.Type;
				this.Text = other.Text;
				this.TemplateId = other.TemplateId;
			}
			if (other.dataFlags[CoreDataFlags.Master2])
			{
				if (this.dataFlags[CoreDataFlags.Master2])
				{
					this.Attachments.Merge(other.Attachments);
					// Master2 is the last part handled, so returning here skips nothing else.
					return;
				}
				this.dataFlags[CoreDataFlags.Master2] = true;
				this.Attachments = other.Attachments;
			}
		}

		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);
			if (this.dataFlags[CoreDataFlags.Master])
			{
				writer.Write(this.TaskId);
				writer.Write(this.ValueId);
				writer.Write(this.TitleId);
				writer.Write(this.Flags);
			}
			// Type is written before the Master1 block because the reader needs it to decide what
			// follows.
			if (this.dataFlags[CoreDataFlags.Master | CoreDataFlags.Master1])
			{
				DataUnitSerializer.Write(writer, this.Type);
			}
			// What follows Type depends on Type itself: literal text for Value, a template id for
			// Template, and nothing for any other type. ReadContent makes the same choice.
			if (this.dataFlags[CoreDataFlags.Master1])
			{
				if (this.Type == TaskTextType.Value)
				{
					writer.Write((string)this.Text);
				}
				else if (this.Type == TaskTextType.Template)
				{
					// Requires TemplateId to have a value when Type is Template; Nullable.Value
					// throws InvalidOperationException otherwise.
					writer.Write(this.TemplateId.Value);
				}
			}
			if (this.dataFlags[CoreDataFlags.Master2])
			{
				DataUnitSerializer.Write<AttachmentCollectionData>(writer, this.Attachments);
			}
		}

		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);
			if (this.dataFlags[CoreDataFlags.Master])
			{
				reader.Read(out this.TaskId);
				reader.Read(out this.ValueId);
				reader.Read(out this.TitleId);
				reader.Read(out this.Flags);
			}
			if (this.dataFlags[CoreDataFlags.Master | CoreDataFlags.Master1])
			{
				DataUnitSerializer.Read(reader, out this.Type);
			}
			if (this.dataFlags[CoreDataFlags.Master1])
			{
				if (this.Type == TaskTextType.Value)
				{
					DataUnitSerializer.Read(reader, out this.Text);
				}
				else if (this.Type == TaskTextType.Template)
				{
					reader.Read(out this.TemplateId);
				}
			}
			if (this.dataFlags[CoreDataFlags.Master2])
			{
				DataUnitSerializer.Read<AttachmentCollectionData>(reader, out this.Attachments);
			}
		}
	}
}
