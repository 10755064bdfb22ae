using System;
using System.Linq;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;

namespace VALNOTEC.ProPricer.Model.General.Rules
{
	/// <summary>
	/// Provides a validation rule for tracking if a Resource BO property value is in the Proposal Resource Table
	/// </summary>
	/// <requirement id="PPWCF2-3551"/>
	/// <requirement id="PPWCF2-3552"/>
	/// <requirement id="PPWCF2-3555"/>
	/// <requirement id="PPWCF2-3557"/>
	public class BOProposalResourceRule : BOValidationRule
	{
		private IBOPropertyDescriptor<IBaseResource> property;
		private IBOPropertyDescriptor<RateBand> rateBandProperty;
		private bool validateCurrency;

		/// <summary>
		/// Initializes a new instance of the <see cref="BOProposalResourceRule"/> class.
		/// </summary>
		/// <param name="property">The resource property.</param>
		/// <param name="rateBandProperty">The rate band property.</param>
		/// <param name="validateCurrency">Flag indicating whether the currency for the retrieved value must be supported by the proposal.</param>
		/// <requirement id="PPWCF2-3555"/>
		internal BOProposalResourceRule(IBOPropertyDescriptor<IBaseResource> property, IBOPropertyDescriptor<RateBand> rateBandProperty, bool validateCurrency = true)
		{
			this.property = property;
			this.rateBandProperty = rateBandProperty;
			this.validateCurrency = validateCurrency;
		}

		protected override bool CoreIsDependentOf(BOPropertyId propertyId)
		{
			// The currency of the proposal cannot be changed,
			// so no need to check for dependency on currency property
			return rateBandProperty != null ? propertyId.IsAnyOf(property.Id, rateBandProperty.Id) : propertyId.IsAnyOf(property.Id);
		}

		/// <requirement id="PPWCF2-3551">
		///		The Resource must be in the Proposal Resource Table for the property to be considered valid. Otherwise typed as a Error.
		///		The value shall be considered valid when any of the following conditions aare true:
		///			- The property has been determined to be undefined.
		///			- The propoerty value is nnull.
		///			- The propoerty exists in the proposal's actural resource infomration tableeference type 
		///				of variable that is a type of SelectList<TItem>. 
		///		The property shall be considered invalid when any of the following conditions are met:
		///			- The propoerty does not exist in the proposal's actural resource info.
		///			- The resource does have an element in the proposal's resource information table and:
		///				-The resouce element currency is a cost based currency.
		///				- The prosal support field does not contain the currency assoicated with the resouce element.
		/// </requirement>
		/// <requirement id="PPWCF2-3560"/>
		/// <requirement id="PPWCF2-3561">
		///		This method will return a value that indiccates whether the rule is satisfied.
		///		Child-object validation rules are enforced automatically for child objects nested in collections and references.
		/// </requirement>
		internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
		{
			if (property.IsUndefined(component))
				return true;

			// The value is cast to Resource, so a value of another IBaseResource type becomes null
			// and passes validation.
			var value = property.GetValue(component) as Resource;
			// The currency of a resource is checked only when no rate band is set. A rate band
			// that has a value is validated by its own rule.
			bool shouldValidateCurrency = validateCurrency &&
				(rateBandProperty == null || rateBandProperty.IsUndefined(component) ||
				rateBandProperty.GetValue(component) == null);
			if (Validate(component, value, shouldValidateCurrency, out errorInfo.Message))
				return true;

			errorInfo.InvalidProperties.Add(property.Id, property.GetDescription(component), value);
			// How serious the error is depends on whether the component treats this rule as
			// critical.
			errorInfo.IsCritical = component.IsCriticalRule<BOProposalResourceRule>();

			return false;
		}
		
		/// <requirement id="PPWCF2-3555">
		///		Following is the validation:
		///			- The Resource must be in the Proposal Resource Table for the property to be considered valid.
		///				If a resource cannot be loaded, because it has been deleted from underlying legacy application or its ID is not recognized by the current legacy application, then the resource will still be loaded in the Resource property.
		///			- If validateCurrency is true then the proposal supports set of currencies must contain the same currency as the one contained on the resource rate band or rate band overide
		///</requirement>
		internal static bool Validate(IBOComponent target, Resource value, bool validateCurrency, out string errorMessage)
		{
			errorMessage = null;

			// A null resource is always valid. Only an assigned value has to be in the proposal.
			if (value == null)
				return true;

			var proposal = target.GetProposal();
			IRateInfoProvider info = proposal.GetRateInfoCore(value);
			if (info == null)
			{
				errorMessage = BOPropertyExceptionMessage.Resource_NotInProposalRateTable;
				return false;
			}
			// The currency check applies only to cost-based rates. Other rate types pass whatever
			// their currency.
			if (validateCurrency && info.RateType.IsCostRate() &&
				!proposal.Supports(info.RateCurrency))
			{
				errorMessage = BOPropertyExceptionMessage.Resource_RateCurrencyNotValidForProposal;
				return false;
			}
			return true;
		}
		
		/// <requirement id="PPWCF2-3552">
		///		The Resource must be in the Proposal Resource Table and supporting set of currencies before it can be set on a target.
		///	</requirement>
		internal static void EnsureValidValue(IBOPropertyDescriptor property, IBOComponent component, Resource value, bool validateCurrency)
		{
			string msg;
			// Setting a value throws only where the rule is critical for the component. Otherwise
			// an invalid value can be set and is reported later by Validate.
			if (component.IsCriticalRule<BOProposalResourceRule>() && !BOProposalResourceRule.Validate(component, value, validateCurrency, out msg))
				throw BOPropertyExceptions.InvalidValue(component, property, value, msg);
		}
	}

	/// <summary>
	/// Provides a validation rule for tracking if the resource information field values are in the proposal's resource information mapping
	/// </summary>
	/// <requirement id="PPWCF1-2504"/>
	public class BOResourceInfoMapRule : BOValidationRule
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="BOResourceInfoMapRule"/> class.
		/// </summary>
		internal BOResourceInfoMapRule()
		{
		}

		protected override bool CoreIsDependentOf(BOPropertyId propertyId)
		{
			// Revalidates when the resource or any indexed resource field changes.
			return propertyId.IsAnyOf(PropertyIds.Resource, PropertyIds.ResourceField, PropertyIds.PrpResourceField);
		}

		private protected virtual ICoreResourceInfoValueContainer GetTarget(BusinessObject component)
		{
			// Assumes the component implements the container interface. Any other type throws on
			// the cast, so subclasses with other targets override this method.
			return (ICoreResourceInfoValueContainer)(object)component;
		}

		/// <requirement id="PPWCF1-2504">
		/// </requirement>
		internal sealed override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
		{
			var map = component.ParentProposal.ResourceInfoMap;
			// With no related fields in the map, there is nothing to check and every component
			// passes.
			if (!map.RelatedFields.Any())
				return true;
			if (Validate(component, map, ref errorInfo))
				return true;

			errorInfo.Message = BOPropertyExceptionMessage.ResourceInfoFieldValue_NotInMapping;
			return false;
		}

		// Template method
		private protected virtual bool Validate(BusinessObject component, ResourceInfoMap info, ref BOValidationRuleError errorInfo)
		{
			return Validate(GetTarget(component), info, ref errorInfo);
		}

		private protected static bool Validate(ICoreResourceInfoValueContainer target, ResourceInfoMap info, ref BOValidationRuleError errorInfo,
			ICoreObject source = null)
		{
			DequeBuffer<(ResourceInfoMapField, object)> invalidvalues;
			if (info.DataBuffer.ValidateValues(target, out invalidvalues))
				return true;

			foreach (var entry in invalidvalues)
			{
				var field = entry.Item1;
				// Each invalid value is reported under the property id derived from its field. The
				// source argument is passed along so the error can name an external object.
				errorInfo.InvalidProperties.Add(GetPropertyId(field), field.Name, entry.Item2, source);
			}

			errorInfo.Type = target.GetBrokenRuleType();
			return false;
		}

		static protected BOPropertyId GetPropertyId(ResourceInfoMapField field)
		{
			// Resource fields and proposal resource fields are indexed by the field's position, so
			// each field gets its own id. A resource field maps to the plain Resource id.
			return field.IsResource()
				 ? PropertyIds.Resource
				 : (field.IsResourceField() ? PropertyIds.ResourceField : PropertyIds.PrpResourceField).Indexed(field.Field.Position);
		}
	}

	/// <summary>
	/// Provides a validation rule for tracking if a RateBand BO property value is in the Proposal Resource Table
	/// </summary>
	/// <requirement id="PPWCF2-3558"/>
	/// <requirement id="PPWCF2-3559"/>
	/// <requirement id="PPWCF2-3562"/>
	public class BOProposalRateBandRule : BOValidationRule
	{
		private IBOPropertyDescriptor<RateBand> property;

		/// <summary>
		/// Initializes a new instance of the <see cref="BOProposalRateBandRule"/> class.
		/// </summary>
		/// <param name="property">The rate band property.</param>
		/// <requirement id="PPWCF2-3559"/>
		internal BOProposalRateBandRule(IBOPropertyDescriptor<RateBand> property)
		{
			this.property = property;
		}

		protected override bool CoreIsDependentOf(BOPropertyId propertyId)
		{
			return propertyId.IsAnyOf(property.Id);
		}

		/// <requirement id="PPWCF2-3558">
		/// 	The RateBand must be in the Proposal Resource Table for the property to be considered valid. Otherwise typed as a Warning.
		/// 	The value shall be considered valid when any of the following conditions aare true:
		/// 			- The property has been determined to be undefined.
		/// 			- The propoerty value is nnull.
		/// 			- The propoerty exists in the proposal's actural resource infomration tableeference type 
		/// 				of variable that is a type of SelectList<TItem>. 
		/// 	The property shall be considered invalid when any of the following conditions are met:
		/// 			- The propoerty does not exist in the proposal's actural resource info.
		/// 			- The resource does have an element in the proposal's resource information table and:
		/// 				-The resouce element currency is a cost based currency.
		/// 				- The prosal support field does not contain the currency assoicated with the resouce element.
		/// </requirement>
		/// <requirement id="PPWCF2-3560"/>
		/// <requirement id="PPWCF2-3561">
		///		This method will return a value that indiccates whether the rule is satisfied.
		///		Child-object validation rules are enforced automatically for child objects nested in collections and references.
		/// </requirement>
		internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
		{
			if (property.IsUndefined(component))
				return true;

			var value = property.GetValue(component);
			if (Validate(component, value, out errorInfo.Message))
				return true;

			errorInfo.InvalidProperties.Add(property.Id, property.GetDescription(component), value);
			return false;
		}
		
		/// <requirement id="PPWCF2-3559">
		///		- The RateBand must be in the Proposal Resource Table for the property to be considered valid.
		///			If a resource cannot be loaded, because it has been deleted from underlying legacy application or its ID is not recognized by the current legacy application, then the resource will still be loaded in the Resource property.
		///		- If the rate is cost based then the proposal supports set of currencies must contain the currency of the rate band element
		///	</requirement>
		internal static bool Validate(IBOComponent target, RateBand value, out string errorMessage)
		{
			errorMessage = null;
			if (value == null)
				return true;

			var proposal = target.GetProposal();
			// A proposal without an actual band rate table makes every non-null rate band invalid.
			var element = proposal.ActualBandRateTable?.Elements.Find(value);
			if (element == null)
			{
				errorMessage = BOPropertyExceptionMessage.RateBand_NotInProposalRateTable;
				return false;
			}
			if (element.RateType.IsCostRate() &&
				!proposal.Supports(element.RateCurrency))
			{
				errorMessage = BOPropertyExceptionMessage.RateBand_RateCurrencyNotValidForProposal;
				return false;
			}
			return true;
		}

		/// <requirement id="PPWCF2-3562">
		///		The RateBand must be in the Proposal Resource Table and supporting set of currencies before it can be set on a target.
		/// </requirement>
		internal static void EnsureValidValue(IBOPropertyDescriptor property, IBOComponent component, RateBand value)
		{
			string msg;
			// Unlike the resource and factor rules, this throws whenever the value is invalid,
			// without checking whether the rule is critical.
			if (!Validate(component, value, out msg))
				throw BOPropertyExceptions.InvalidValue(component, property, value, msg);
		}
	}

	/// <summary>
	/// Provides a validation rule for tracking if a BurdenPool BO property value is in the Proposal Resource Table
	/// </summary>
	/// <requirement id="PPWCF2-3553"/>
	/// <requirement id="PPWCF2-3554"/>
	/// <requirement id="PPWCF2-3563"/>
	public class BOProposalBurdenPoolRule : BOValidationRule
	{
		private IBOPropertyDescriptor<BurdenPool> property;

		/// <summary>
		/// Initializes a new instance of the <see cref="BOProposalBurdenPoolRule"/> class.
		/// </summary>
		/// <param name="property">The burden pool property.</param>
		/// <requirement id="PPWCF2-3554"/>
		internal BOProposalBurdenPoolRule(IBOPropertyDescriptor<BurdenPool> property)
		{
			this.property = property;
		}

		protected override bool CoreIsDependentOf(BOPropertyId propertyId)
		{
			return propertyId.IsAnyOf(property.Id);
		}

		/// <requirement id="PPWCF2-3553">
		/// 	The BurdenPool must be in the Proposal Resource Table for the property to be considered valid. Otherwise typed as a Error.
		/// 	The value shall be considered valid when any of the following conditions aare true:
		/// 			- The property has been determined to be undefined.
		/// 			- The propoerty value is nnull.
		/// 			- The propoerty exists in the proposal's actural resource infomration tableeference type 
		/// 				of variable that is a type of SelectList<TItem>. 
		/// </requirement>
		/// <requirement id="PPWCF2-3554">
		/// 	The property shall be considered invalid when any of the following conditions are met:
		/// 			- The propoerty does not exist in the proposal's actural resource info.
		/// </requirement>
		/// <requirement id="PPWCF2-3555"/>
		/// <requirement id="PPWCF2-3556"/>
		/// <requirement id="PPWCF2-3560"/>
		internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
		{
			if (property.IsUndefined(component))
				return true;

			var value = property.GetValue(component);
			if (Validate(component, value, out errorInfo.Message))
				return true;

			errorInfo.InvalidProperties.Add(property.Id, property.GetDescription(component), value);
			return false;
		}

		/// <requirement id="PPWCF2-3554">
		///		- The BurdenPool must be in the Proposal Resource Table for the property to be considered valid.
		///			If a resource cannot be loaded, because it has been deleted from underlying legacy application or its ID is not recognized by the current legacy application, then the resource will still be loaded in the Resource property.
		///</requirement>
		internal static bool Validate(IBOComponent target, BurdenPool value, out string errorMessage)
		{
			errorMessage = null;
			if (value == null)
				return true;

			BurdenRateTable actual = target.GetProposal().ActualBurdenRateTable;
			// Passes only if the actual burden rate table exists and contains the pool. A missing
			// table makes every non-null pool invalid.
			if (actual != null && actual.Elements.Find(value) != null)
				return true;

			errorMessage = BOPropertyExceptionMessage.BurdenPool_NotInProposalRateTable;
			return false;
		}
		
		/// <requirement id="PPWCF2-3556">
		///		The BurdenPool must be in the Proposal Resource Table before it can be set on a target.
		/// </requirement>
		internal static void EnsureValidValue(IBOPropertyDescriptor property, IBOComponent component, BurdenPool value)
		{
			string msg;
			if (!Validate(component, value, out msg))
				throw BOPropertyExceptions.InvalidValue(component, property, value, msg);
		}
	}

	/// <summary>
	/// Provides a validation rule for tracking if a ScheduledRate BO property value is in the Proposal Resource Table
	/// </summary>
	/// <requirement id="PPWCF2-3564"/>
	/// <requirement id="PPWCF2-3565"/>
	/// <requirement id="PPWCF2-3568"/>
	public class BOProposalScheduledRateRule : BOValidationRule
	{
		private IBOPropertyDescriptor<ScheduledRateTableElement> property;

		/// <summary>
		/// Initializes a new instance of the <see cref="BOProposalScheduledRateRule"/> class.
		/// </summary>
		/// <param name="property">The scheduled rate property.</param>
		/// <requirement id="PPWCF2-3565"/>
		internal BOProposalScheduledRateRule(IBOPropertyDescriptor<ScheduledRateTableElement> property)
		{
			this.property = property;
		}

		protected override bool CoreIsDependentOf(BOPropertyId propertyId)
		{
			return propertyId.IsAnyOf(property.Id);
		}

		/// <requirement id="PPWCF2-3564">
		/// 	The ScheduledRate must be in the Proposal Currency Table for the property to be considered valid. Otherwise typed as a Warning.
		/// 	The value shall be considered valid when any of the following conditions aare true:
		/// 			- The property has been determined to be undefined.
		/// 			- The propoerty value is nnull.
		/// 			- The propoerty exists in the proposal's actural currency infomration tableeference type 
		/// 				of variable that is a type of SelectList<TItem>. 
		/// 	The property shall be considered invalid when any of the following conditions are met:
		/// 			- The propoerty does not exist in the proposal's actural currency info.
		/// 			- The resource does have an element in the proposal's currency information table and:
		/// 				-The resouce element currency is a cost based currency.
		/// 				- The prosal support field does not contain the currency assoicated with the resouce element.
		/// </requirement>
		/// <requirement id="PPWCF2-3560"/>
		/// <requirement id="PPWCF2-3561">
		///		This method will return a value that indiccates whether the rule is satisfied.
		///		Child-object validation rules are enforced automatically for child objects nested in collections and references.
		///	</requirement>
		internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
		{
			if (property.IsUndefined(component))
				return true;

			var value = property.GetValue(component);
			if (Validate(component, value, out errorInfo.Message))
				return true;

			errorInfo.InvalidProperties.Add(property.Id, property.GetDescription(component), value);
			return false;
		}

		/// <requirement id="PPWCF2-3565">
		///		- The ScheduledRate must be in the Proposal Currency Table for the property to be considered valid.
		///			If a resource cannot be loaded, because it has been deleted from underlying legacy application or its ID is not recognized by the current legacy application, then the resource will still be loaded in the Resource property.
		///		- The proposal supports set of currencies must contain the currency of the scheduled rate
		///	</requirement>
		internal static bool Validate(IBOComponent target, ScheduledRateTableElement value, out string errorMessage)
		{
			errorMessage = null;
			if (value == null)
				return true;

			var proposal = target.GetProposal();
			var table = proposal.ScheduledRateTable;
			// Membership is a reference check on the element's parent. An element from another
			// table, even an equal one, is rejected.
			if (table == null || (object)value.Parent != table)
			{
				errorMessage = BOPropertyExceptionMessage.ScheduledRate_NotInRateTable;
				return false;
			}
			// The currency is always checked here, whatever the rate type, unlike for resources
			// and rate bands.
			if (!proposal.Supports(value.Currency))
			{
				errorMessage = BOPropertyExceptionMessage.Resource_SchedRateCurrencyNotValidForProposal;
				return false;
			}
			return true;
		}
		
		/// <requirement id="PPWCF2-3568">
		///		The ScheduledRate must be in the Proposal Resource Table and supporting set of currencies before it can be set on a target.
		///	</requirement>
		internal static void EnsureValidValue(IBOPropertyDescriptor property, IBOComponent component, ScheduledRateTableElement value)
		{
			string msg;
			if (!Validate(component, value, out msg))
				throw BOPropertyExceptions.InvalidValue(component, property, value, msg);
		}
	}

	/// <summary>
	/// Provides a validation rule for tracking if a Factor BO property value is in the Proposal Resource Table
	/// </summary>
	/// <requirement id="PPWCF2-3566"/>
	/// <requirement id="PPWCF2-3567"/>
	/// <requirement id="PPWCF2-3569"/>
	public class BOProposalFactorRule : BOValidationRule
	{
		private IBOPropertyDescriptor<Factor> property;

		/// <summary>
		/// Initializes a new instance of the <see cref="BOProposalFactorRule"/> class.
		/// </summary>
		/// <param name="property">The factor property.</param>
		/// <requirement id="PPWCF2-3565"/>
		internal BOProposalFactorRule(IBOPropertyDescriptor<Factor> property)
		{
			this.property = property;
		}

		protected override bool CoreIsDependentOf(BOPropertyId propertyId)
		{
			return propertyId.IsAnyOf(property.Id);
		}

		/// <requirement id="PPWCF2-3566">
		/// 	The Factor must be in the Proposal Resource Table for the property to be considered valid. Otherwise typed as a Error.
		/// 	The value shall be considered valid when any of the following conditions aare true:
		/// 			- The property has been determined to be undefined.
		/// 			- The propoerty value is nnull.
		/// 			- The propoerty exists in the proposal's actural resource infomration tableeference type 
		/// 				of variable that is a type of SelectList<TItem>. 
		/// </requirement>
		/// <requirement id="PPWCF2-3567">
		/// 	The property shall be considered invalid when any of the following conditions are met:
		/// 			- The propoerty does not exist in the proposal's actural resource info.
		/// </requirement>
		/// <requirement id="PPWCF2-3560"/>
		/// <requirement id="PPWCF2-3561">
		///		This method will return a value that indiccates whether the rule is satisfied.
		///		Child-object validation rules are enforced automatically for child objects nested in collections and references.
		///	</requirement>
		internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
		{
			if (property.IsUndefined(component))
				return true;

			var value = property.GetValue(component);
			if (Validate(component, value, out errorInfo.Message))
				return true;

			errorInfo.InvalidProperties.Add(property.Id, property.GetDescription(component), value);
			errorInfo.IsCritical = component.IsCriticalRule<BOProposalFactorRule>();
			return false;
		}
		
		/// <requirement id="PPWCF2-3567">
		///		The Factor must be in the Proposal Resource Table for the property to be considered valid.
		///			If a resource cannot be loaded, because it has been deleted from underlying legacy application or its ID is not recognized by the current legacy application, then the resource will still be loaded in the Resource property.
		///</requirement>
		internal static bool Validate(IBOComponent target, Factor value, out string errorMessage)
		{
			errorMessage = null;
			if (value == null)
				return true;

			// Factors are looked up in the factor rate table. A missing table makes every non-null
			// factor invalid.
			var actual = target.GetProposal().FactorRateTable;
			if (actual != null && actual.Elements.Find(value) != null)
				return true;

			errorMessage = BOPropertyExceptionMessage.Factor_NotInProposalRateTable;
			return false;
		}
		
		/// <requirement id="PPWCF2-3569">
		///		The factor must be in the Proposal Resource Table before it can be set on a target.
		/// </requirement>
		internal static void EnsureValidValue(IBOPropertyDescriptor property, IBOComponent component, Factor value)
		{
			string msg;
			// As with resources, setting an invalid factor throws only when this rule is critical
			// for the component.
			if (component.IsCriticalRule<BOProposalFactorRule>() && !Validate(component, value, out msg))
				throw BOPropertyExceptions.InvalidValue(component, property, value, msg);
		}
	}
}
