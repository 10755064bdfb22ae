/*
 * Defines the product business entity, which holds its name, description, parent folder and main
 * assembly in a data buffer and owns a MaterialLibrary created when the product is initialized.
 * Each public property reads and writes through a shared descriptor object, and the nested
 * Descriptor maps property ids to these descriptors for the framework. UpdateContent and
 * PushContent convert between the stored ProductData, which carries folder and assembly ids, and
 * the buffer, which holds the resolved objects; CoreDataFlags.Master and Master1 gate each
 * section. Saving splits into two passes whenever the main assembly reference is new, changed or
 * not yet persistent. The nested CopyProcessor copies vendors, parts, assemblies and optionally
 * the whole content of another product inside one child transaction, unwinding its open and edit
 * stacks on failure.
 */
using System;
using System.Diagnostics;
using System.Linq;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using static VALNOTEC.ProPricer.Model.General.BOProperty;
using static VALNOTEC.ProPricer.Model.General.Material;
using static VALNOTEC.ProPricer.Model.General.Material.Properties;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Product is a named object that fully describes a product, its materials and costs.
    /// </summary>
    [BOBaseModelType(typeof(BOBaseModel.List))]
    [BODescriptorType(typeof(Product.Descriptor))]
    public sealed class Product : UniqueNamedEntity<Library, ProductCollection, Product, ProductData, ProductDataBuffer, ProductEditContext>.BMObject,
        IFolderItem, ICopyProcessor<Product, ProductCopyOptions>, ICopyable<Product>, IAccessTagTarget, VALNOTEC.ProPricer.Data.INameProvider
    {
		#region DataFlags

		/// <summary>
		/// Names the data sections this entity loads and saves: Master1 carries only the main
		/// assembly reference, and All combines the master data, access tags and Master1.
		/// </summary>
		internal new sealed class DataFlags : BusinessEntity.DataFlags
        {
            internal const CoreDataFlags MainAssembly = CoreDataFlags.Master1;
            internal new const CoreDataFlags AccessTags = CoreDataFlags.AccessTags;

            internal new const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.AccessTags | CoreDataFlags.Master1;


            private DataFlags() { }
        }


		#endregion Dataflags

		#region Construction

        /// <summary>
        /// The constructor is private, so code outside this class cannot create a Product with new.
        /// </summary>
        private Product()
        {
        }


		#endregion


		#region Properties

		#region EntityManager

        /// <summary>
        /// Gets a value indicating the manager for this product.
        /// </summary>
        internal new ProductManager EntityManager
        {
            // Hides the base member with the narrower ProductManager type, taken from the
            // collection that holds this product.
            get { return parentCollection.Manager; }
        }


		#endregion

		#region Name/Description/MainAssembly/MainAssemblyName

        /// <summary>
        /// Gets or sets the name of the product.
        /// </summary>
        public string Name
        {
            // Reads and writes go through the shared NameProperty descriptor, whose CoreGetValue
            // and CoreSetValue use dataBuffer.Name.
            get { return NameProperty.GetDescriptor().GetValue(this); }
            set { NameProperty.GetDescriptor().SetValue(this, value); }
        }


        /// <summary>
        /// Gets or sets the description of the product.
        /// </summary>
        public string Description
        {
            get { return DescriptionProperty.GetDescriptor().GetValue(this); }
            set { DescriptionProperty.GetDescriptor().SetValue(this, value); }
        }


        /// <summary>
        /// Gets or sets the main assembly of the product.
        /// </summary>
        public Assembly MainAssembly
        {
            // Setting goes through MainAssemblyProperty, whose EnsureValidValue rejects an
            // assembly whose Parent is not this product's MaterialLibrary.
            get { return MainAssemblyProperty.GetDescriptor().GetValue(this); }
            set { MainAssemblyProperty.GetDescriptor().SetValue(this, value); }
        }


        /// <summary>
        /// Gets or sets the name of the main assembly of the product.
        /// </summary>
        public string MainAssemblyName
        {
            // Reads the existing assembly's name when one is set, otherwise a pending name kept in
            // the edit context; setting only changes that pending name, never an assembly.
            get { return MainAssemblyNameProperty.GetDescriptor().GetValue(this); }
            set { MainAssemblyNameProperty.GetDescriptor().SetValue(this, value); }
        }


		#endregion

        #endregion Properties


        #region Methods

		#region OnInitializeNew/OnInitialize overrides

        /// <summary>
        /// For a new product the base runs first, then the buffer gets its standard defaults, and
        /// last the product gets an empty material library of its own.
        /// </summary>
        protected override void OnInitializeNew()
        {
            base.OnInitializeNew();

            BOStandardDataBuffer.InitializeNew(dataBuffer);

            this.materialLibrary = new MaterialLibrary(this);
        }


        /// <summary>
        /// The material library is created before base.OnInitialize because UpdateContent resolves
        /// MainAssemblyId through MaterialLibrary and needs the library to exist by then.
        /// </summary>
        protected override void OnInitialize(ProductData content)
        {
            this.materialLibrary = new MaterialLibrary(this);

            base.OnInitialize(content);
        }


#endregion


		#region UpdateContent/PushContent overrides

        /// <summary>
        /// Standard fields are copied before base.UpdateContent; after that only sections whose
        /// flags are set in the source are touched. Folder ids are resolved against the parent
        /// library's folders, and assembly ids against this product's own assemblies; a missing id
        /// gives null.
        /// </summary>
        protected override void UpdateContent(ProductData source)
        {
            BOStandardDataBuffer.UpdateContent(dataBuffer, source);

            base.UpdateContent(source);

            if (source.dataFlags[CoreDataFlags.Master])
            {
                dataBuffer.ParentFolder = source.FolderId.HasValue ? ParentLibrary.Folders.Resolve(source.FolderId.Value) : null;
                dataBuffer.OriginalName = source.OriginalName;
            }
            
            if (source.dataFlags[CoreDataFlags.Master1])
            {
                dataBuffer.MainAssembly = source.MainAssemblyId.HasValue ? this.MaterialLibrary.Materials.Assemblies.Resolve(source.MainAssemblyId.Value) : null;
            }
        }

        
        /// <summary>
        /// Mirrors UpdateContent in the other direction. An id is written only when its reference
        /// is non-null, so a null folder or main assembly leaves that id on the target untouched.
        /// </summary>
        protected override void PushContent(ProductData target)
        {
            BOStandardDataBuffer.PushContent(dataBuffer, target);

            base.PushContent(target);

            if (target.dataFlags[CoreDataFlags.Master])
            {
                if (dataBuffer.ParentFolder != null)
                {
                    target.FolderId = dataBuffer.ParentFolder.Id;
                }

                target.OriginalName = dataBuffer.OriginalName;
            }

            if (target.dataFlags[CoreDataFlags.Master1])
            {
                if (dataBuffer.MainAssembly != null)
                {
                    target.MainAssemblyId = dataBuffer.MainAssembly.Id;
                }
            }
        }


#endregion

		#region Update overrides

        /// <summary>
        /// Compares the standard fields and the parent folder by object identity, not by folder id
        /// or value.
        /// </summary>
        private static bool MasterDataEquals(ProductDataBuffer x, ProductDataBuffer y)
        {
            return BOStandardDataBuffer.Equals(x, y)
                && ReferenceEquals(x.ParentFolder, y.ParentFolder);
        }

        /// <summary>
        /// Two buffers match only when they point at the very same Assembly object.
        /// </summary>
        private static bool MainAssemblyEquals(ProductDataBuffer x, ProductDataBuffer y)
        {
            return ReferenceEquals(x.MainAssembly, y.MainAssembly);
        }


        /// <summary>
        /// Compares the live buffer with the one captured at the start of the edit. For example,
        /// moving the product to another folder sets Master and clears Master1, and choosing
        /// another assembly sets Master1.
        /// </summary>
        protected override void UpdateModificationFlags()
        {
            editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
            editContext.SetModificationFlags(CoreDataFlags.Master1, !MainAssemblyEquals(dataBuffer, editContext.OriginalDataBuffer));

            base.UpdateModificationFlags();
        }


		#endregion

		#region OnSave/OnDelete overrides

        /// <summary>
        /// A single save is enough only when the assembly reference is unchanged, non-null and
        /// already persistent. Otherwise the product is first saved with no assembly reference; a
        /// new assembly is created if needed; then a second update writes the reference alone.
        /// </summary>
        protected override void OnSave(Transaction transaction)
        {
            // Kept so the buffer can be restored after the first pass, whether that pass succeeds
            // or throws.
            var assembly = dataBuffer.MainAssembly;
            if (editContext.ModificationFlags[CoreDataFlags.Master1] || assembly == null || !assembly.IsPersistent())
            {
                // With the field null, PushContent writes no MainAssemblyId in the first pass, so
                // that pass stores no reference to an assembly that is not yet saved.
                dataBuffer.mainAssembly = null;
                try
                {
                    base.OnSave(transaction);
                }
                finally
                {
                    dataBuffer.mainAssembly = assembly;
                }

                // No assembly was chosen, so one is created in the product's own library from the
                // pending name and description held in the edit context. An error while filling it
                // cancels that edit and is rethrown.
                if (assembly == null)
                {
                    assembly = this.MaterialLibrary.Materials.Assemblies.AddNew();
                    try
                    {
                        assembly.Name = editContext.MainAssemblyName;
                        assembly.Description = editContext.MainAssemblyDescription;
                        assembly.EndEdit();
                    }
                    catch
                    {
                        assembly.CancelEdit();
                        throw;
                    }

                    // Puts on the transaction a command that sets the buffer's MainAssembly back
                    // to null. It is pushed before the new assembly is assigned.
                    transaction.Push(new ClearMainAssemblyCommand(this), true);

                    dataBuffer.MainAssembly = assembly;
                }

                // The second pass writes only the main assembly reference. Narrowing the flags to
                // Master1 keeps the master data from being written twice. The flags are put back
                // afterwards, even if PushUpdateCommand throws.
                var originalModificationFlags = editContext.ModificationFlags;
                editContext.ModificationFlags = CoreDataFlags.Master1;

                try
                {
                    PushUpdateCommand(transaction);
                }
                finally
                {
                    editContext.ModificationFlags = originalModificationFlags;
                }
            }
            else
            {
                // Assembly unchanged and already stored: the ordinary single save applies.
                base.OnSave(transaction);
            }
        }


        /// <summary>
        /// The material library's content is deleted under the same undo context before the
        /// product's own content.
        /// </summary>
        protected override void DeleteChildContent(IUndoContext undoContext)
        {
            CoreComponent.DeleteChildContent(materialLibrary, undoContext);
            base.DeleteChildContent(undoContext);
        }

        /// <summary>
        /// Undo command whose Execute clears the target product's main assembly reference; OnSave
        /// pushes it after creating an assembly.
        /// </summary>
        private sealed class ClearMainAssemblyCommand : UndoCommand<Product>
        {
            public ClearMainAssemblyCommand(Product target)
                : base(target) { }

            public override void Execute()
            {
                target.dataBuffer.MainAssembly = null;
            }
        }


		#endregion OnSave/OnDelete overrides

		#region DisposeChildContent/UnloadContent overrides

        /// <summary>
        /// The owned material library is disposed before the base disposes the product's own child
        /// content.
        /// </summary>
        protected override void DisposeChildContent()
        {
            CoreComponent.Dispose(materialLibrary);
            base.DisposeChildContent();
        }


        /// <summary>
        /// The material library's ManageContent runs before the base unloads the product.
        /// </summary>
        internal override void UnloadContent()
        {
            materialLibrary.ManageContent();
            base.UnloadContent();
        }


		#endregion DisposeChildContent/UnloadContent overrides


        #region GetValidationRules overrides

        /// <summary>
        /// Maps the five property ids this class defines to their shared descriptors; any other id
        /// falls through to the base descriptor.
        /// </summary>
        private sealed class Descriptor : BODescriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Name)
                {
                    return NameProperty.GetDescriptor();
                }
                else if (propertyId == PropertyIds.Description)
                {
                    return DescriptionProperty.GetDescriptor();
                }
                else if (propertyId == PropertyIds.ParentFolder)
                {
                    return ParentFolderProperty.GetDescriptor();
                }
                else if (propertyId == PropertyIds.MainAssembly)
                {
                    return MainAssemblyProperty.GetDescriptor();
                }
                else if (propertyId == PropertyIds.MainAssemblyName)
                {
                    return MainAssemblyNameProperty.GetDescriptor();
                }

                return base.GetPropertyDescriptor(propertyId);
            }
        }


        /// <summary>
        /// One array is shared by every product: the name must be present and unique, and a main
        /// assembly or a pending assembly name is required.
        /// </summary>
        private static readonly BOValidationRule[] rules = new BOValidationRule[]
		{
			new BORequiredPropertyRule(NameProperty.GetDescriptor()),
			new BOUniqueNameRule(NameProperty.GetDescriptor()),
            new MainAssemblyRequiredRule(),
		};

        protected override BOValidationRule[] GetValidationRules()
        {
            return rules;
        }

        
        /// <summary>
        /// Required-value rule for the main assembly that also accepts a product that has no
        /// assembly yet but has a pending name. OnSave creates the assembly from that name.
        /// </summary>
        public sealed class MainAssemblyRequiredRule : BORequiredPropertyRule
        {
            internal MainAssemblyRequiredRule() : base(MainAssemblyProperty.GetDescriptor()) { }

            /// <summary>
            /// The rule is re-evaluated when the assembly, the pending assembly name or the product
            /// name changes.
            /// </summary>
            protected override bool CoreIsDependentOf(BOPropertyId propertyId)
            {
                return propertyId.IsAnyOf(PropertyIds.MainAssembly, PropertyIds.MainAssemblyName, PropertyIds.Name);
            }

            /// <summary>
            /// Valid when an assembly is set or the edit context holds any non-null pending name.
            /// </summary>
            protected override bool IsValid(VALNOTEC.ProPricer.Model.General.BusinessObject component)
            {
                var product = (Product)component;
                return product.dataBuffer.MainAssembly != null || product.editContext.MainAssemblyName != null;
            }
        }


        #endregion GetValidationRules overrides

		#region IFolderItem Members

        /// <summary>
        /// Gets or sets a value indicating the folder where the product is contained.
        /// </summary>
        public Folder ParentFolder
        {
            get { return ParentFolderProperty.GetDescriptor().GetValue(this); }
            set { ParentFolderProperty.GetDescriptor().SetValue(this, value); }
        }
        

        /// <summary>
        /// Products always report the product folder category.
        /// </summary>
        FolderCategory IFolderItem.ParentFolderType
        {
            get { return FolderCategory.Product; }
        }


		#endregion

		#region NameProperty

        /// <summary>
		/// Describes the <see cref="Name" /> property.
		/// </summary>
		public sealed class NameProperty : BONamePropertyDescriptor<Product>
        {
			#region Construction

            /// <summary>
            /// A single shared instance exists, reached through GetDescriptor.
            /// </summary>
            private NameProperty() { }

            /// <summary>
            /// Gets a descriptor for the <see cref="Name" /> property.
            /// </summary>
            /// <returns>A <see cref="NameProperty" /> descriptor.</returns>
			[DebuggerStepThrough]
			public static NameProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			#endregion

			#region CoreGetValue/CoreSetValue overrides

			protected override BOPropertyValue<string> CoreGetValue(Product component)
			{
				return component.dataBuffer.Name;
			}

			/// <summary>
			/// Only the inner string of the property value is stored in the buffer.
			/// </summary>
			protected override void CoreSetValue(Product component, BOPropertyValue<string> value)
			{
                component.dataBuffer.Name = value.Value;
			}

			#endregion


			private static readonly NameProperty sharedDescriptor = new NameProperty();
        }


		#endregion

		#region DescriptionProperty

        /// <summary>
		/// Describes the <see cref="Description" /> property.
		/// </summary>
		public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<Product>
        {
            #region Construction

            private DescriptionProperty() { }

            /// <summary>
            /// Gets a descriptor for the <see cref="Description" /> property.
            /// </summary>
            /// <returns>A <see cref="DescriptionProperty" /> descriptor.</returns>
            [DebuggerStepThrough]
            public static DescriptionProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

			#endregion

			#region CoreGetValue/CoreSetValue overrides

			protected override BOPropertyValue<string> CoreGetValue(Product component)
			{
                return component.dataBuffer.Description;
			}

			protected override void CoreSetValue(Product component, BOPropertyValue<string> value)
			{
				component.dataBuffer.Description = value.Value;
			}

			#endregion


			private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();
        }


		#endregion

		#region MainAssemblyProperty

        /// <summary>
        /// Describes the <see cref="MainAssembly" /> property.
        /// </summary>
        public sealed class MainAssemblyProperty : BOReferencePropertyDescriptor<Product, Assembly>
        {
            #region Construction

            /// <summary>
            /// Registers the descriptor under PropertyIds.MainAssembly.
            /// </summary>
            private MainAssemblyProperty() : base(PropertyIds.MainAssembly) { }

            /// <summary>
            /// Gets a descriptor for the <see cref="MainAssembly" /> property.
            /// </summary>
            /// <returns>A <see cref="MainAssemblyProperty" /> descriptor.</returns>
			[DebuggerStepThrough]
			public static MainAssemblyProperty GetDescriptor()
			{
                return sharedDescriptor;
			}

            #endregion Construction


            #region CoreXxx overrides

            /// <summary>
            /// The same description text is used for MainAssemblyName.
            /// </summary>
            protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
            {
                return BOPropertyDescription.MainAssemblyId.Value;
            }

            /// <summary>
            /// Always required, whatever the context; MainAssemblyRequiredRule relaxes this when a
            /// pending name exists.
            /// </summary>
            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            /// <summary>
            /// After the base checks, the assembly must belong to this product's own material
            /// library, compared by reference; an assembly from another product's library throws an
            /// invalid-value error that names the product.
            /// </summary>
            protected override void EnsureValidValue(Product component, BOPropertyValue<Assembly> value)
            {
                base.EnsureValidValue(component, value);
                if (!ReferenceEquals(component.MaterialLibrary, value.Value.Parent))
                {
                    throw BOPropertyExceptions.InvalidValue(component, this, value.Value, 
                        ExceptionMessage.Format(AssertionMessage.AssemblyNotFromProductAssemblies.Value, component.Name));
                }
            }

            protected override BOPropertyValue<Assembly> CoreGetValue(Product component)
            {
                return component.dataBuffer.MainAssembly;
            }

            protected override void CoreSetValue(Product component, BOPropertyValue<Assembly> value)
            {
                component.dataBuffer.MainAssembly = value.Value;
            }

            #endregion CoreXxx overrides
            

            private static readonly MainAssemblyProperty sharedDescriptor = new MainAssemblyProperty();
        }


        #endregion MainAssemblyProperty

		#region MainAssemblyNameProperty

        /// <summary>
        /// Describes the <see cref="MainAssemblyName" /> property.
        /// </summary>
        public sealed class MainAssemblyNameProperty : BONamePropertyDescriptor<Product>
        {
            #region Construction

            /// <summary>
            /// Registers the descriptor under PropertyIds.MainAssemblyName.
            /// </summary>
            private MainAssemblyNameProperty() : base(PropertyIds.MainAssemblyName) { }

            /// <summary>
            /// Gets a descriptor for the <see cref="MainAssemblyName" /> property.
            /// </summary>
            /// <returns>A <see cref="MainAssemblyNameProperty" /> descriptor.</returns>
			[DebuggerStepThrough]
			public static MainAssemblyNameProperty GetDescriptor()
			{
                return sharedDescriptor;
			}

            #endregion Construction


            #region BasePropertyDescriptor properties

            /// <summary>
            /// Trimming comes from the material Name descriptor, so a pending name is trimmed like
            /// a real assembly name.
            /// </summary>
            public override TextTrimming Trimming
            {
                get { return BaseDescriptor.Trimming; }
            }

            #endregion BasePropertyDescriptor properties


            #region CoreXxx overrides

            protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
            {
                return BOPropertyDescription.MainAssemblyId.Value;
            }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            /// <summary>
            /// At context level the property is not read-only; the per-product override below
            /// decides it dynamically.
            /// </summary>
            protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
            {
                return BOPropertyAttribute.Dynamic(false);
            }

            /// <summary>
            /// The pending name can be edited only while no assembly is set; once one exists, its
            /// name is shown and this property is locked.
            /// </summary>
            protected override bool CoreIsReadOnly(Product component)
            {
                return component.dataBuffer.MainAssembly != null;
            }

            /// <summary>
            /// Example: with no assembly and a pending name of "Frame", the value is "Frame"; after
            /// OnSave creates and assigns the assembly, the value is the assembly's own Name.
            /// </summary>
            protected override BOPropertyValue<string> CoreGetValue(Product component)
            {
                return component.dataBuffer.MainAssembly != null
                    ? component.dataBuffer.MainAssembly.Name
                    : component.editContext.MainAssemblyName;
            }

            /// <summary>
            /// Stores the pending name in the edit context, where OnSave reads it when it creates
            /// the assembly.
            /// </summary>
            protected override void CoreSetValue(Product component, BOPropertyValue<string> value)
            {
                component.editContext.MainAssemblyName = value.Value;
            }


            /// <summary>
            /// Casing and the limit below come from the material name descriptor, so the pending
            /// name obeys the rules that will apply to the created assembly.
            /// </summary>
            protected override VALNOTEC.ProPricer.Data.TextCase CoreGetCasing(IComponentContext context)
            {
                return BaseDescriptor.InternalGetCasing(context);
            }

            protected override int CoreGetMaxLength(IComponentContext context)
            {
                return BaseDescriptor.InternalGetMaxLength(context);
            }

            #endregion CoreXxx overrides


            private static readonly MainAssemblyNameProperty sharedDescriptor = new MainAssemblyNameProperty();
            /// <summary>
            /// Descriptor of the material Name property, used as the source of trimming, casing and
            /// maximum length.
            /// </summary>
            private static readonly VALNOTEC.ProPricer.Model.General.Material.Properties.NameProperty BaseDescriptor = VALNOTEC.ProPricer.Model.General.Material.Properties.NameProperty.GetDescriptor();
        }


        #endregion MainAssemblyNameProperty


		#region MaterialLibrary

        /// <summary>
        /// Gets an object containing the materials for the product.
        /// </summary>
        /// <value>An object containing the materials for the product.</value>
        public MaterialLibrary MaterialLibrary
        {
            // Each read opens the product's synchronization scope and checks that the product is
            // accessible before returning the library.
            [DebuggerStepThrough]
            get
            {
                using (this.OpenSynchronizationScope())
                {
                    EnsureIsAccessible();
                    return materialLibrary;
                }
            }
        }

        /// <summary>
        /// Internal field read directly by lifecycle overrides and the copy processor, which skips
        /// the scope and accessibility check of the property.
        /// </summary>
        internal MaterialLibrary materialLibrary;

		#endregion

		#region CopyTo
		
		/// <summary>
		/// Copies its contents to a destination product.
		/// </summary>
		/// <param name="target">An existing product to which to copy the contents of this product.</param>
		public void CopyTo(Product target)
		{
			// Copies with ProductCopyOptions.Default.
			this.DoCopyTo(target, ProductCopyOptions.Default);
		}


		/// <summary>
		/// Copies its contents to a destination product.
		/// </summary>
		/// <param name="target">An existing product to which to copy the contents of this product.</param>
		/// <param name="options">Determines what will be copied to the target object.</param>
		public void CopyTo(Product target, ProductCopyOptions options)
		{
            this.DoCopyTo(target, options);
		}

        /// <summary>
        /// Explicit interface implementation that runs the copy through CopyProcessor.Execute.
        /// </summary>
        void ICopyProcessor<Product, ProductCopyOptions>.CopyTo(Product target, ProductCopyOptions options)
        {
            CopyProcessor.Execute(this, target, options);
        }

		#endregion CopyTo


        #region CopyProcessor

        /// <summary>
        /// Performs one copy from source to target product. It keeps two stacks: components it has
        /// opened, and business objects it has put into edit. Each Open, BeginEdit or AddNew
        /// pushes, and each Close or EndEdit pops the most recent entry, so calls must pair in
        /// nested order.
        /// </summary>
        internal sealed class CopyProcessor : EditClient
        {
            private Product source;
            private Product target;
            private ProductCopyOptions options;
            private MaterialCollection targetMaterials;
            private VendorLibrary targetVendors;


            /// <summary>
            /// The target must not be in use. When none of Content, Parts, Assemblies or Vendors is
            /// set, nothing is copied and no transaction is opened.
            /// </summary>
            public static void Execute(Product source, Product target, ProductCopyOptions options)
            {
                target.EnsureIsNotUsed();

                if (options.Content || options.Parts || options.Assemblies || options.Vendors)
                {
                    new CopyProcessor 
                    {
                        source = source,
                        target = target,
                        options = options,
                    }
                    .Execute();
                }
            }


            /// <summary>
            /// Each access goes through the source's MaterialLibrary property and therefore through
            /// its accessibility check.
            /// </summary>
            private MaterialLibrary sourceLibrary { get { return source.MaterialLibrary; } }
            private Assembly sourceMainAssembly { get { return source.dataBuffer.MainAssembly; } }


            /// <summary>
            /// Opens a component and pushes it, so Close or the cleanup in Execute can close it
            /// later.
            /// </summary>
            private T Open<T>(T target) where T : class, ICoreComponent
            {
                target.Open();
                openQueue.Add(target);
                return target;
            }


            private void Close()
            {
                openQueue.RemoveFromBack().Close();
            }


            /// <summary>
            /// Stack of opened components; it starts with capacity 0.
            /// </summary>
            private DequeBuffer<ICoreComponent> openQueue = new DequeBuffer<ICoreComponent>(0);


            private T BeginEdit<T>(T target) where T : BusinessObject
            {
                target.BeginEdit();
                editQueue.Add(target);
                return target;
            }


            /// <summary>
            /// Items created by AddNew are in edit from the start, so they go on the edit stack the
            /// same way as BeginEdit.
            /// </summary>
            private T AddNew<T>(BusinessObjectCollection<T> target) where T : BusinessObject
            {
                var item = target.AddNew();
                editQueue.Add(item);
                return item;
            }


            private void EndEdit()
            {
                editQueue.RemoveFromBack().EndEdit();
            }


            private DequeBuffer<BusinessObject> editQueue = new DequeBuffer<BusinessObject>(0);


            /// <summary>
            /// Pins the target's current main assembly while the copy runs. All changes happen in a
            /// child transaction that is committed only if ExecuteCore succeeds. On failure every
            /// pending edit is cancelled, newest first, and the target's original assembly
            /// reference is put back. Opened components are closed in every case.
            /// </summary>
            private void Execute()
            {
                using (DefaultScope.Open(this))
                {
                    var mainAssembly = target.dataBuffer.MainAssembly;
                    if (mainAssembly != null)
                    {
                        mainAssembly.Pin();
                    }

                    try
                    {
                        using (var transaction = target.editContext.BeginChildTransaction())
                        {
                            try
                            {
                                ExecuteCore();
                            }
                            catch
                            {
                                while (editQueue.Count != 0)
                                {
                                    editQueue.RemoveFromBack().CancelEdit();
                                }

                                throw;
                            }
                            finally
                            {
                                while (openQueue.Count != 0)
                                {
                                    openQueue.RemoveFromBack().Close();
                                }
                            }

                            transaction.Commit();
                        }
                    }
                    catch
                    {
                        // ExecuteCore may have cleared or replaced the target's assembly
                        // reference, so the value captured before the copy is restored before
                        // rethrowing.
                        target.dataBuffer.MainAssembly = mainAssembly;
                        throw;
                    }
                    finally
                    {
                        if (mainAssembly != null)
                        {
                            mainAssembly.Unpin();
                        }
                    }
                }
            }


            /// <summary>
            /// The target's materials and vendors stay open until Execute's cleanup closes them.
            /// With Content, the target is emptied first, then filled from the source. Vendors are
            /// copied before materials so that OnCopy can find copied vendors by name in the
            /// target.
            /// </summary>
            private void ExecuteCore()
            {
                targetMaterials = Open(target.MaterialLibrary.Materials);
                targetVendors = Open(target.MaterialLibrary.Vendors);

                if (options.Content)
                {
                    // Cleared before DeleteAll so the product no longer points at an assembly that
                    // is about to be deleted.
                    target.dataBuffer.MainAssembly = null;

                    targetMaterials.Assemblies.DeleteAll();
                    targetMaterials.Parts.DeleteAll();
                    targetVendors.DeleteAll();

                    // Opens an edit on the target library only long enough to take the source's
                    // escalation rate table.
                    BeginEdit(target.MaterialLibrary).DataBuffer.EscalationRateTable = source.MaterialLibrary.EscalationRateTable;
                    EndEdit();
                }

                CopyVendors();
                CopyMaterials();

                if (options.Content)
                {
                    target.dataBuffer.Name = source.dataBuffer.Name;
                    target.dataBuffer.Description = source.dataBuffer.Description;
                    target.dataBuffer.AccessTagSet = source.dataBuffer.AccessTagSet;

                    // When assemblies are copied, CopyAssemblies copies the main assembly;
                    // otherwise it is copied here on its own.
                    if (!options.Assemblies)
                    {
                        CopyMainAssembly();
                    }

                    // Name, access tags and the main assembly changed by direct buffer writes, so
                    // validation is invalidated for the target.
                    target.ValidationManager.Invalidate();
                }
            }


            /// <summary>
            /// With Content the target vendors were just deleted, so every source vendor is added
            /// as new. Otherwise vendors are merged by name: for example, source vendors A and B
            /// against target vendors B and C update B, add A and leave C alone.
            /// </summary>
            private void CopyVendors()
            {
                if (!options.Vendors)
                {
                    return;
                }

                var items = Open(source.MaterialLibrary.Vendors).ItemsToCopy();
                if (options.VendorFilter != null)
                {
                    items = items.Where(options.VendorFilter);
                }

                var collection = target.MaterialLibrary.Vendors;
                foreach (var item in items)
                {
                    var targetItem = options.Content ? null : collection.Find(item.DataBuffer.Name);
                    if (targetItem == null)
                    {
                        targetItem = AddNew(collection);
                    }
                    else
                    {
                        BeginEdit(targetItem);
                    }
                    item.CopyTo(targetItem);
                    EndEdit();
                }

                // Pops the source vendor collection opened at the start of this method.
                Close();
            }


            /// <summary>
            /// The source materials stay open while both parts and assemblies are copied, and are
            /// closed afterwards.
            /// </summary>
            private void CopyMaterials()
            {
                if (!options.Parts && !options.Assemblies)
                {
                    return;
                }

                Open(sourceLibrary.Materials);
                CopyParts();
                CopyAssemblies();
                Close();
            }


            /// <summary>
            /// Same name-based merge as for vendors, applied to parts; with Content every part is
            /// added as new.
            /// </summary>
            private void CopyParts()
            {
                if (!options.Parts)
                {
                    return;
                }

                var items = sourceLibrary.Materials.Parts.ItemsToCopy();
                if (options.PartFilter != null)
                {
                    items = items.Where(options.PartFilter);
                }

                var collection = targetMaterials.Parts;
                foreach (var item in items)
                {
                    var targetItem = options.Content ? null : collection.Find(item.Name);
                    if (targetItem == null)
                    {
                        targetItem = AddNew(collection);
                    }
                    else
                    {
                        BeginEdit(targetItem);
                    }
                    item.CopyTo(targetItem);
                    EndEdit();
                }
            }


            /// <summary>
            /// With a filter set, Content still keeps the source main assembly whatever the filter
            /// says. Items are then put in the order given by Assembly.Dependency before copying.
            /// Whether or not Content is set, the source main assembly goes to CopyMainAssembly
            /// instead of a name lookup.
            /// </summary>
            private void CopyAssemblies()
            {
                if (!options.Assemblies)
                {
                    return;
                }

                var items = sourceLibrary.Materials.Assemblies.ItemsToCopy();
                if (options.AssemblyFilter != null)
                {
                    items = items.Where(item => options.Content && ReferenceEquals(item, sourceMainAssembly) || options.AssemblyFilter(item));
                }
                items = Algorithms.DependenceOrder(items, Assembly.Dependency());

                var collection = targetMaterials.Assemblies;
                foreach (var item in items)
                {
                    if (ReferenceEquals(item, sourceMainAssembly))
                    {
                        CopyMainAssembly();
                        continue;
                    }

                    var targetItem = options.Content ? null : collection.Find(item.Name);
                    if (targetItem == null)
                    {
                        targetItem = AddNew(collection);
                    }
                    else
                    {
                        BeginEdit(targetItem);
                    }
                    item.CopyTo(targetItem);
                    EndEdit();
                }
            }

            /// <summary>
            /// Reuses the target's current main assembly when it has one; otherwise it adds a new
            /// assembly and makes it the target's main assembly. Under Content the reference was
            /// cleared earlier, so a new one is always added.
            /// </summary>
            private void CopyMainAssembly()
            {
                if (target.dataBuffer.MainAssembly == null)
                {
                    target.dataBuffer.MainAssembly = AddNew(targetMaterials.Assemblies);
                }
                else
                {
                    BeginEdit(target.dataBuffer.MainAssembly);
                }
                sourceMainAssembly.CopyTo(target.dataBuffer.MainAssembly);
                EndEdit();
            }


            /// <summary>
            /// A vendor from the source library is swapped for the target vendor with the same
            /// name. If there is none, or the vendor belongs to some other library, the target
            /// keeps whatever the copy set.
            /// </summary>
            internal void OnCopy(IMaterialCostSourceClass source, IMaterialCostSourceClass target)
            {
                var vendor = source.DataBuffer.Vendor;
                if (vendor != null && ReferenceEquals(vendor.ParentMaterialLibrary, sourceLibrary))
                {
                    if ((vendor = targetVendors.Find(vendor.Name)) != null)
                    {
                        target.DataBuffer.Vendor = vendor;
                    }
                }
            }


            /// <summary>
            /// Elements that use a material from the source library are pointed at the same-named
            /// material in the target's materials. Materials from other libraries, or names missing
            /// in the target, are left as copied.
            /// </summary>
            internal void OnCopy(AssemblyElement source, AssemblyElement target)
            {
                var material = source.DataBuffer.Material;
                if (ReferenceEquals(material.ParentMaterialLibrary, sourceLibrary))
                {
                    if ((material = targetMaterials.Find(material.Name)) != null)
                    {
                        target.DataBuffer.Material = material;
                    }
                }
            }
        }


        #endregion CopyProcessor
        #endregion Methods


        #region IAccessTagTarget Members

		/// <summary>
		/// Reads and writes of access tags go through the base entity's CoreGetAccessTags and
		/// CoreSetAccessTags.
		/// </summary>
		public AccessTagSet AccessTags
		{
			get { return CoreGetAccessTags(); }
		}

        public void SetAccessTags(SetBuffer<AccessTag> accessTags)
		{
			CoreSetAccessTags(accessTags);
		}

		#endregion IAccessTagTarget Members


        #region CoreDebugDisplay override

        /// <summary>
        /// The debugger shows the name, the effective main assembly name (the assembly's own, or
        /// the pending one) and the entity state.
        /// </summary>
        protected override string CoreDebugDisplay()
        {
            return string.Format("Name: \"{0}\" MainAssembly: \"{1}\" {2}", 
                this.Name, 
                this.MainAssemblyName,
                DebugDisplay_State());
        }


        #endregion
    }
}
