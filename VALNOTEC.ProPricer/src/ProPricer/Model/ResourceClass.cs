/*
 * ResourceClass is a library entity that holds only a name and a description. Its content moves
 * between ResourceClassData and the data buffer through BOStandardDataBuffer, after the base class
 * has handled it. Modification tracking sets just the Master flag, based on a comparison with the
 * edit context's original buffer. Validation requires a name and requires it to be unique. Copying
 * imports this class's exported content into the target.
 */
using System;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Provides an overview and access to resource class library settings.
	/// </summary>
	/// <seealso cref="Library.ResourceClasses"/>
	[BODescriptorType(typeof( Descriptor ))]
	[BOBaseModelType(typeof( BOBaseModel.Library ))]
	[BMCollectionSupportsPartialContent(false)]
	public sealed partial class ResourceClass
		: UniqueNamedEntity<Library, ResourceClassLibrary, ResourceClass, ResourceClassData, ResourceClassDataBuffer, BOEditContext<ResourceClassDataBuffer>>.BMObject,
			ICopyProcessor<ResourceClass, CopyOptions>, IStandardObject, IAccessTagTarget, VALNOTEC.ProPricer.Data.INameProvider
	{
		#region Constructors

		private ResourceClass()
		{
		}

		#endregion

		#region Event Handlers

		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();

			BOStandardDataBuffer.InitializeNew(dataBuffer);

		}

		#endregion

		#region Methods

		protected override void UpdateContent(ResourceClassData source)
		{
			// The base class runs before the standard fields are copied here, and PushContent
			// follows the same order.
			base.UpdateContent(source);

			BOStandardDataBuffer.UpdateContent(dataBuffer, source);
		}

		protected override void PushContent(ResourceClassData target)
		{
			base.PushContent(target);

			BOStandardDataBuffer.PushContent(dataBuffer, target);
		}

		private static Boolean MasterDataEquals(ResourceClassDataBuffer x, ResourceClassDataBuffer y)
		{
			return BOStandardDataBuffer.Equals(x, y);
		}

		protected override void UpdateModificationFlags()
		{
			base.UpdateModificationFlags();
			// Set after the base call, so Master reflects only whether BOStandardDataBuffer.Equals
			// finds a difference from the original.
			editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
		}

		#endregion

		#region IBOComponent Members

		private static readonly BOValidationRule[] rules = new BOValidationRule[] {
			new BORequiredPropertyRule(NameProperty.GetDescriptor()),
			new BOUniqueNameRule(NameProperty.GetDescriptor())
		};

		/// <summary>
		/// Returns the same shared array on every call.
		/// </summary>
		protected override BOValidationRule[] GetValidationRules()
		{
			return rules;
		}

		#endregion

		#region Properties

		public String Name
		{
			get { return NameProperty.GetDescriptor().GetValue(this); }
			set { NameProperty.GetDescriptor().SetValue(this, value); }
		}

		public String Description
		{
			get { return DescriptionProperty.GetDescriptor().GetValue(this); }
			set { DescriptionProperty.GetDescriptor().SetValue(this, value); }
		}

		#endregion

		#region Object cloning

		public void CopyTo(ResourceClass target)
		{
			this.DoCopyTo(target, CopyOptions.Default);
		}

		public void CopyTo(ResourceClass target, CopyOptions options)
		{
			this.DoCopyTo(target, options);
		}

		/// <summary>
		/// Does nothing unless options.Content is set; otherwise the exported content is imported
		/// into target with CoreDataFlags.None.
		/// </summary>
		void ICopyProcessor<ResourceClass, CopyOptions>.CopyTo(ResourceClass target, CopyOptions options)
		{
			if (!options.Content)
				return;
			
			target.ImportContent(ExportContent(), CoreDataFlags.None);
		}

		#endregion

		#region IAccessTagTarget Members

		public AccessTagSet AccessTags {
			get { return CoreGetAccessTags(); }
		}

		public void SetAccessTags(SetBuffer<AccessTag> accessTags)
		{
			CoreSetAccessTags(accessTags);
		}

		#endregion

		#region Changed flags

		/// <summary>
		/// Limits the resource class flag set: All combines only Master and AccessTags, and
		/// AccessTags is redeclared with the same core value.
		/// </summary>
		internal new sealed class DataFlags : BusinessEntity.DataFlags
		{
			internal new const CoreDataFlags AccessTags = CoreDataFlags.AccessTags;
			internal new const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.AccessTags;
		}

		#endregion
	}
}
