/*
 * Models a named, workspace-owned set of material cost rules and the ordered collection of rules
 * that belongs to it. The set's data buffer holds the standard fields plus the rule name type.
 * UpdateContent and PushContent move the rule name type between the buffer and the data object
 * only when the Master flag is set, and UpdateModificationFlags raises that flag by comparing
 * against the edit context's original buffer. Setting RuleNameType goes through the rule
 * collection's SetNameType, which stores the value on the parent buffer and can rewrite every
 * rule's name in one child transaction. Copying clears the target's rules and rebuilds them inside
 * a transaction.
 */
using System;
using System.Diagnostics;

using DataCore = VALNOTEC.ProPricer.Data.Core;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;

using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model
{
	public sealed class MaterialCostRuleSetCollection : UniqueNamedEntity<Workspace, MaterialCostRuleSetCollection, MaterialCostRuleSet, MaterialCostRuleSetData, MaterialCostRuleSetDataBuffer, BOEditContext<MaterialCostRuleSetDataBuffer>>.BMCollection
	{
	    MaterialCostRuleSetCollection () { }
	}

	[BODescriptorType(typeof(MaterialCostRuleSet.Descriptor))]
	[BOBaseModelType(typeof(BOBaseModel.Table))]
	public sealed class MaterialCostRuleSet : UniqueNamedEntity<Workspace, MaterialCostRuleSetCollection, MaterialCostRuleSet, MaterialCostRuleSetData, MaterialCostRuleSetDataBuffer, BOEditContext<MaterialCostRuleSetDataBuffer>>.BMObject, IStandardObject, ICopyProcessor<MaterialCostRuleSet, CopyOptions>, ICopyable<MaterialCostRuleSet>
	{
		#region Construction and Destruction
		
		MaterialCostRuleSet()
		{
		}

		/// <summary>
		/// Casts the parent collection's manager, so it throws InvalidCastException if that manager
		/// is of another type; Rules resolves its child collection through this manager.
		/// </summary>
		internal new MaterialCostRuleSetManager SubEntityManager
		{
			get { return (MaterialCostRuleSetManager)parentCollection.Manager; }
		}

		/// <summary>
		/// Fills the standard buffer fields first, then lets the base initialization run.
		/// </summary>
		protected override void OnInitializeNew()
		{
			BOStandardDataBuffer.InitializeNew(this.dataBuffer);
			base.OnInitializeNew();
		}

		/// <summary>
		/// Base and standard fields are always taken from the source, but RuleNameType is copied
		/// only when the source carries Master data, so a load without it keeps the current value.
		/// </summary>
		protected override void UpdateContent(MaterialCostRuleSetData source)
		{
			base.UpdateContent(source);
			BOStandardDataBuffer.UpdateContent(this.dataBuffer, source);

			if(source.dataFlags[DataCore.CoreDataFlags.Master])
			{
				this.dataBuffer.RuleNameType = source.RuleNameType;
			}
		}

		/// <summary>
		/// Mirror of UpdateContent: RuleNameType is written only when the target requests Master
		/// data.
		/// </summary>
		protected override void PushContent(MaterialCostRuleSetData target)
		{
			base.PushContent(target);
			BOStandardDataBuffer.PushContent(this.dataBuffer, target);

			if(target.dataFlags[DataCore.CoreDataFlags.Master])
			{
				target.RuleNameType = this.dataBuffer.RuleNameType;
			}
		}
		
		#region Modified Management

		/// <summary>
		/// Two buffers count as equal only when both the standard fields and the rule name type
		/// match.
		/// </summary>
		static bool MasterDataEquals(MaterialCostRuleSetDataBuffer x, MaterialCostRuleSetDataBuffer y)
		{
			return BOStandardDataBuffer.Equals(x, y)
				&& x.RuleNameType == y.RuleNameType;
		}

		protected override void UpdateModificationFlags()
		{
		    // Master is marked modified whenever the working buffer differs from the original
		    // buffer kept by the edit context.
		    editContext.SetModificationFlags(DataCore.CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
			
			base.UpdateModificationFlags();
		}

		new internal sealed class DataFlags : BusinessEntity.DataFlags
		{
			internal const DataCore.CoreDataFlags AccessTags = DataCore.CoreDataFlags.AccessTags;

			/// <summary>
			/// All combines the inherited Master flag with AccessTags.
			/// </summary>
			internal const DataCore.CoreDataFlags All = Master | AccessTags;
		}

		#endregion // Modified Management

		#endregion // Construction and Destruction

		#region Validation

		/// <summary>
		/// One array shared by every rule set: the name must be present and unique among its
		/// siblings.
		/// </summary>
		static readonly BOValidationRule[] validationRules = new BOValidationRule[]
		{
		    new BORequiredPropertyRule(NameProperty.GetDescriptor()),
			new BOUniqueNameRule(NameProperty.GetDescriptor()),
		};

		protected override BOValidationRule[] GetValidationRules()
		{
			return validationRules;
		}

		#endregion // Validation

		#region Properties

		public string Name
		{
			get { return NameProperty.GetDescriptor().GetValue(this); }
			set { NameProperty.GetDescriptor().SetValue(this, value); }
		}

		public string Description
		{
			get { return DescriptionProperty.GetDescriptor().GetValue(this); }
			set { DescriptionProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// The setter goes through RuleNameTypeProperty, whose CoreSetValue calls
		/// Rules.SetNameType, so setting this value can rename every rule in the set.
		/// </summary>
		public MaterialCostRuleNameType RuleNameType
		{
			get { return RuleNameTypeProperty.GetDescriptor().GetValue(this); }
			set { RuleNameTypeProperty.GetDescriptor().SetValue(this, value); }
		}

		public AccessTagSet AccessTags
		{
			get { return CoreGetAccessTags(); }
		}

		public void SetAccessTags(VALNOTEC.Core.Collections.SetBuffer<AccessTag> accessTags)
		{
			CoreSetAccessTags(accessTags);
		}

		public void CopyTo(MaterialCostRuleSet target)
		{
			this.DoCopyTo(target, CopyOptions.Default);
		}

		public void CopyTo(MaterialCostRuleSet target, CopyOptions options)
		{
			this.DoCopyTo(target, options);
		}

		/// <summary>
		/// Does nothing when options.Content is false. Otherwise the target must not be in use, and
		/// in one transaction its rules are deleted, its properties overwritten with this set's
		/// exported content, and one new rule is added per source rule in the same order. Commit is
		/// reached only when every rule was imported.
		/// </summary>
		void ICopyProcessor<MaterialCostRuleSet, CopyOptions>.CopyTo(MaterialCostRuleSet target, CopyOptions options)
		{
			if(options.Content == false)
			{
				return;
			}

			target.EnsureIsNotUsed();

			using(Transaction tx = target.BeginTransaction())
			{
				target.Rules.DeleteAll();

				// copy properties
				target.ImportContent(this.ExportContent(), DataCore.CoreDataFlags.None);

				// copy Rules
				foreach(MaterialCostRule rule in this.Rules.items)
				{
					// AddNew leaves the new rule in an edit, so it is either ended after the
					// import or cancelled before the exception is rethrown, which also skips
					// tx.Commit.
					MaterialCostRule newRule = target.Rules.AddNew();
					try
					{
						newRule.ImportContent(rule.ExportContent(), DataCore.CoreDataFlags.None);
						newRule.EndEdit();
					}
					catch
					{
						newRule.CancelEdit();
						throw;
					}
				}

				tx.Commit();
			}
		}

		#endregion // Properties

		#region Rules

        internal MaterialCostRuleCollection rules;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public MaterialCostRuleCollection Rules
		{
			// Resolved through the manager on every access rather than read from a field.
			get { return SubEntityManager.Rule.ResolveCollection(this); }
		}

		#endregion // Rules

		#region Inner Classes

		/// <summary>
		/// Maps Name, Description and RuleNameType ids to their shared descriptors; any other id
		/// falls back to the base descriptor.
		/// </summary>
		private sealed class Descriptor : BODescriptor
		{
			#region IBODescriptor Members

			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if(propertyId == PropertyIds.Name)
				{
					return NameProperty.GetDescriptor();
				}
				if(propertyId == PropertyIds.Description)
				{
					return DescriptionProperty.GetDescriptor();
				}
				if(propertyId == PropertyIds.RuleNameType)
				{
					return RuleNameTypeProperty.GetDescriptor();
				}
				return base.GetPropertyDescriptor(propertyId);
			}

			#endregion 
		}

		public sealed class NameProperty : BONamePropertyDescriptor<MaterialCostRuleSet>
		{
			public static NameProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private NameProperty() { }

			
			protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
			{
				// The name's description text uses the RuleName entry.
				return (BOPropertyAttribute<string>)BOPropertyDescription.RuleName.Value;
			}

			
			protected override BOPropertyValue<string> CoreGetValue(MaterialCostRuleSet component)
			{
				return component.dataBuffer.Name;
			}

			protected override void CoreSetValue(MaterialCostRuleSet component, BOPropertyValue<string> value)
			{
				component.dataBuffer.Name = value.Value;
			}

			private static readonly NameProperty sharedDescriptor = new NameProperty();
		}

		public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<MaterialCostRuleSet>
		{
			public static DescriptionProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private DescriptionProperty() { }

			
			protected override BOPropertyValue<string> CoreGetValue(MaterialCostRuleSet component)
			{
				return component.dataBuffer.Description;
			}

			protected override void CoreSetValue(MaterialCostRuleSet component, BOPropertyValue<string> value)
			{
				component.dataBuffer.Description = value.Value;
			}

			private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();
		}

		public sealed class RuleNameTypeProperty : BOEnumPropertyDescriptor<MaterialCostRuleSet, MaterialCostRuleNameType>
		{
			public static RuleNameTypeProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private RuleNameTypeProperty()
				: base(PropertyIds.RuleNameType)
			{
			}

			
			protected override BOPropertyValue<MaterialCostRuleNameType> CoreGetValue(MaterialCostRuleSet component)
			{
				return component.dataBuffer.RuleNameType;
			}

			/// <summary>
			/// Does not write the buffer itself; SetNameType does that after EnsureCanModify and
			/// also updates rule names.
			/// </summary>
			protected override void CoreSetValue(MaterialCostRuleSet component, BOPropertyValue<MaterialCostRuleNameType> value)
			{
				component.Rules.SetNameType(value.Value);
			}

			private static readonly RuleNameTypeProperty sharedDescriptor = new RuleNameTypeProperty();
		}

		#endregion // Inner Classes
	}

	/// <summary>
	/// Rules of one set; KeepItemOrder returns true, so the order set through
	/// UpdateCalculationOrder is preserved.
	/// </summary>
	public sealed class MaterialCostRuleCollection : Core.EntityModels.BusinessEntity<MaterialCostRuleSet, MaterialCostRuleCollection, MaterialCostRule, MaterialCostRuleData, MaterialCostRuleDataBuffer, BOEditContext<MaterialCostRuleDataBuffer>>.BMCollection
	{
		#region Construction and Destruction

		MaterialCostRuleCollection()
		{
		}

		#endregion // Construction and Destruction

		#region Collection Management

		protected sealed override bool KeepItemOrder()
		{
		    return true;
		}

		#endregion // Collection Management

		#region Name Type

		/// <summary>
		/// Read from the parent set's buffer, so the collection and the set always see one shared
		/// value.
		/// </summary>
		internal MaterialCostRuleNameType NameType
		{
			get { return Parent.DataBuffer.RuleNameType; }
		}

		#endregion // Name Type

		#region Query Members

		/// <summary>
		/// Null or empty names return null before any scope is opened. Otherwise, inside an
		/// accessible scope, it throws InvalidOperationException when the name type is None, then
		/// returns the first rule whose name matches ignoring case, e.g. "steel" finds "Steel", or
		/// null if none does.
		/// </summary>
		public MaterialCostRule Find(string name)
		{
			if(VALNOTEC.Core.TextUtils.IsNullOrEmpty(name))
			{
				return null;
			}
			
			using(Workspace.SynchronizationScope scope = this.OpenAccessibleScope())
			{
				if(NameType.IsNone())
				{
					throw new InvalidOperationException(AssertionMessage.PropertyIsUndefined);
				}

				foreach(MaterialCostRule item in items)
				{
					if(name.Equals(item.Name, StringComparison.OrdinalIgnoreCase))
					{
						return item;
					}
				}

				return null;
			}
		}

		#endregion // Query Members

		#region Ordering

        /// <summary>
        /// The provider returns an int for each rule, and UpdateItemOrder reorders the items by it.
        /// </summary>
        public void UpdateCalculationOrder(Func<MaterialCostRule, int> provider)
		{
			this.UpdateItemOrder(provider);
		}

		#endregion // Ordering

		#region Name Type Management

		/// <summary>
		/// Returns early when the value is unchanged. The new value is stored on the parent buffer
		/// before any rule is touched. Rule names are rewritten only when rules exist and either
		/// the old or the new type is manual; switching between two non-manual types changes no
		/// rule.
		/// </summary>
		internal void SetNameType(MaterialCostRuleNameType value)
		{
		    EnsureCanModify();

			MaterialCostRuleNameType currentValue = this.Parent.DataBuffer.RuleNameType;
			if(currentValue == value)
			{
				return;
			}

			this.Parent.DataBuffer.RuleNameType = value;

			if(items.Count != 0)
			{
				if(currentValue.IsManual() || value.IsManual())
				{
					BOEditContext<MaterialCostRuleSetDataBuffer> editContext = this.Parent.EditContext;
					using(Transaction tx = editContext.BeginChildTransaction())
					{
						foreach(MaterialCostRule rule in items)
						{
							rule.BeginEdit(editContext);
							try
							{
								// Switching to manual copies the result of GetName() into each
								// rule's Name; switching away from manual clears it to null.
								// Validation is invalidated so rules are rechecked under the new
								// naming.
								rule.DataBuffer.Name = (value.IsManual() ? rule.DataBuffer.GetName() : null);
								rule.ValidationManager.Invalidate();
								rule.EndEdit(editContext);
							}
							catch
							{
								// A failing rule has its edit cancelled and the exception
								// rethrown, so the transaction is left without Commit.
								rule.CancelEdit(editContext);
								throw;
							}
						}
						tx.Commit();
					}
				}
			}
		}

		#endregion // Name Type Management
	}
}
