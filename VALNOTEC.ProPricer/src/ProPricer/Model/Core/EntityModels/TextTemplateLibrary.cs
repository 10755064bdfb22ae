/*
 * Text template entities kept in a library, each with a name, a description, a rich-text body and
 * access tags. The template category is read from a descriptor of the concrete item type and
 * reported by both the collection and its items. The data splits into two modification groups:
 * Master for the standard fields and Master1 for Text. UpdateContent and PushContent touch Text
 * only when the record carries Master1, and they run after the base class has handled access tags.
 * Name, Description and Text are read and written through property descriptors, not directly on
 * the buffer.
 */
using System;
using System.Runtime.CompilerServices;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using static VALNOTEC.ProPricer.Model.General.TextTemplate;
using TextTemplateLibraryProperties = VALNOTEC.ProPricer.Model.General.TextTemplate.Properties;
namespace VALNOTEC.ProPricer.Model.Core.EntityModels;

/// <summary>
/// Templates are unique-named children of a Library, stored as TextTemplateData in a
/// TextTemplateDataBuffer.
/// </summary>
public abstract class TextTemplateLibrary<TCollection, TObject> : UniqueNamedEntity<Library, TCollection, TObject, TextTemplateData, TextTemplateDataBuffer, BOEditContext<TextTemplateDataBuffer>> where TCollection : TextTemplateLibrary<TCollection, TObject>.BMCollection where TObject : TextTemplateLibrary<TCollection, TObject>.BMObject
{
	/// <summary>
	/// Because the category is looked up per TObject, every collection and item of the same
	/// concrete type reports the same category.
	/// </summary>
	private static TaskTextCategory EntityType
	{
		get
		{
			return TextTemplateEntityDescriptor<TObject>.EntityType;
		}
	}

	[Serializable]
	public abstract new class BMCollection : UniqueNamedEntity<Library, TCollection, TObject, TextTemplateData, TextTemplateDataBuffer, BOEditContext<TextTemplateDataBuffer>>.BMCollection, ITextTemplateCollection<TObject>, VALNOTEC.ProPricer.Model.General.IBusinessObjectCollection<TObject>, VALNOTEC.ProPricer.Model.General.IBusinessObjectCollection, VALNOTEC.ProPricer.Model.General.ICoreCollection, VALNOTEC.ProPricer.Model.General.ICoreComponent, VALNOTEC.ProPricer.Model.General.ITrackableComponent, VALNOTEC.ProPricer.Model.General.ISecureComponent, VALNOTEC.ProPricer.Model.General.IParentContent, ICountProvider, VALNOTEC.ProPricer.Model.General.ICoreObservableCollection, VALNOTEC.ProPricer.Model.General.ICoreCollection<TObject>
	{
		private protected BMCollection()
		{
		}

		public TaskTextCategory Type
		{
			get
			{
				return TextTemplateLibrary<TCollection, TObject>.EntityType;
			}
		}
	}

	[Serializable]
	[BOBaseModelType(typeof(BOBaseModel.Library))]
	[BMDefaultDataFlags(CoreDataFlags.Master | CoreDataFlags.AccessTags)]
	[BODescriptorType(typeof(VALNOTEC.ProPricer.Model.General.TextTemplate.Descriptor))]
	public abstract new class BMObject : UniqueNamedEntity<Library, TCollection, TObject, TextTemplateData, TextTemplateDataBuffer, BOEditContext<TextTemplateDataBuffer>>.BMObject, ITextTemplate, VALNOTEC.ProPricer.Model.General.IBusinessObject, VALNOTEC.ProPricer.Model.General.ICoreEditableObject, VALNOTEC.ProPricer.Model.General.ICoreObject, VALNOTEC.ProPricer.Model.General.ICoreComponent, VALNOTEC.ProPricer.Model.General.ITrackableComponent, VALNOTEC.ProPricer.Model.General.ISecureComponent, VALNOTEC.ProPricer.Model.General.IBOComponent, VALNOTEC.ProPricer.Model.General.IStandardObject, VALNOTEC.ProPricer.Data.IIdProvider, VALNOTEC.Core.IIdProvider<EntityId>, VALNOTEC.ProPricer.Data.IEditableNameProvider, VALNOTEC.ProPricer.Data.INameProvider, VALNOTEC.ProPricer.Data.IEditableDescriptionProvider, VALNOTEC.ProPricer.Data.IDescriptionProvider, VALNOTEC.ProPricer.Model.General.IAccessTagTarget, VALNOTEC.ProPricer.Model.General.IAccessTagNode
	{
		/// <summary>
		/// These sealed nested classes have private constructors. They only re-expose the
		/// TextTemplate flags, rules and properties under this type and cannot be created from
		/// outside.
		/// </summary>
		internal new sealed class DataFlags : VALNOTEC.ProPricer.Model.General.TextTemplate.DataFlags
		{
			private DataFlags()
			{
			}
		}

		public new sealed class Rules : VALNOTEC.ProPricer.Model.General.TextTemplate.Rules
		{
			private Rules()
			{
			}
		}

		public new sealed class Properties : VALNOTEC.ProPricer.Model.General.TextTemplate.Properties
		{
			private Properties()
			{
			}
		}

		private protected BMObject()
		{
		}

		ITextTemplateCollection<ITextTemplate> ITextTemplate.ParentCollection => (ITextTemplateCollection<ITextTemplate>)ParentCollection;

		public TaskTextCategory Type
		{
			get
			{
				return TextTemplateLibrary<TCollection, TObject>.EntityType;
			}
		}

		/// <summary>
		/// A new template starts with initialized standard fields and an empty text rather than
		/// null.
		/// </summary>
		protected sealed override void OnInitializeNew()
		{
			base.OnInitializeNew();
			BOStandardDataBuffer.InitializeNew(dataBuffer);
			dataBuffer.Text = string.Empty;
		}

		protected sealed override void UpdateContent(TextTemplateData source)
		{
			base.UpdateContent(source);
			BOStandardDataBuffer.UpdateContent(dataBuffer, source);
			// Without Master1 in the record, the buffered text is left unchanged.
			if (source.dataFlags[CoreDataFlags.Master1])
			{
				dataBuffer.Text = source.Text;
			}
		}

		protected sealed override void PushContent(TextTemplateData target)
		{
			base.PushContent(target);
			BOStandardDataBuffer.PushContent(dataBuffer, target);
			// Text is written to the record only when its flags ask for Master1.
			if (target.dataFlags[CoreDataFlags.Master1])
			{
				target.Text = dataBuffer.Text;
			}
		}

		private static bool MasterDataEquals(TextTemplateDataBuffer x, TextTemplateDataBuffer y)
		{
			return BOStandardDataBuffer.Equals(x, y);
		}

		/// <summary>
		/// Text is compared only when both buffers hold Master1. If just one holds it, the buffers
		/// differ; if neither does, they count as equal. Example: original with Master1 and text
		/// "a" against current with Master1 and text "b" returns false, which marks Master1
		/// modified.
		/// </summary>
		private static bool DetailDataEquals(TextTemplateDataBuffer x, TextTemplateDataBuffer y)
		{
			if (x.dataFlags[CoreDataFlags.Master1] == y.dataFlags[CoreDataFlags.Master1])
			{
				if (x.dataFlags[CoreDataFlags.Master1])
				{
					return x.Text == y.Text;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Master is set from a change in the standard fields and Master1 from a change in the
		/// text, both measured against the original buffer.
		/// </summary>
		protected sealed override void UpdateModificationFlags()
		{
			base.UpdateModificationFlags();
			editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
			editContext.SetModificationFlags(CoreDataFlags.Master1, !DetailDataEquals(dataBuffer, editContext.OriginalDataBuffer));
		}

		protected sealed override BOValidationRule[] GetValidationRules()
		{
			return VALNOTEC.ProPricer.Model.General.TextTemplate.Rules.GetRules();
		}

		/// <summary>
		/// Reads and writes go through the property descriptor's GetValue and SetValue.
		/// </summary>
		public string Name
		{
			get
			{
				return TextTemplateLibraryProperties.NameProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				TextTemplateLibraryProperties.NameProperty.GetDescriptor().SetValue(this, value);
			}
		}

		public string Description
		{
			get
			{
				return TextTemplateLibraryProperties.DescriptionProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				TextTemplateLibraryProperties.DescriptionProperty.GetDescriptor().SetValue(this, value);
			}
		}

		public string Text
		{
			get
			{
				return TextTemplateLibraryProperties.TextProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				TextTemplateLibraryProperties.TextProperty.GetDescriptor().SetValue(this, value);
			}
		}

		/// <summary>
		/// The plain text is derived from Text on every read, so it always follows the current rich
		/// text.
		/// </summary>
		public string PlainText => RichTextUtils.GetPlainText(Text);

		public AccessTagSet AccessTags => CoreGetAccessTags();

		/// <summary>
		/// Access tags are read and set through the base class's core access-tag methods.
		/// </summary>
		public void SetAccessTags(SetBuffer<AccessTag> accessTags)
		{
			CoreSetAccessTags(accessTags);
		}
	}

	internal TextTemplateLibrary()
	{
	}
}
