/*
 * Holds an editable algorithm definition: name, description, formula text, an ordered list of
 * burden cost elements, COM definitions, and six optional total references that point at elements
 * in that list. It is built from AlgorithmData (PP89 formulas are converted to text on the way
 * in), from an AlgorithmInfo or Algorithm through their data, or by loading XML. It can be saved
 * back to XML, exported to AlgorithmData, cloned, compared and validated. Totals are held as
 * element objects but stored as positions, so every path in or out maps a position to an element
 * or back. The internal notification methods keep COM definitions and totals in line when elements
 * move or are deleted.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Pricing.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace VALNOTEC.ProPricer.Model.Pricing.Source {
	public sealed class AlgorithmSource: IAlgorithm, INameProvider, IDescriptionProvider {

		#region Construction

		/// <summary>
		/// Passes this instance to both collections. Every other constructor chains here first, so
		/// the collections exist before any content is added.
		/// </summary>
		public AlgorithmSource() {
			BurdenCostElements = new BurdenCostElementSourceCollection(this);
			COMDefinitions = new COMDefinitionSourceCollection(this);
		}


		/// <summary>
		/// Checks compatibility only after all content is built. The Algorithm and AlgorithmData
		/// constructors skip this check; only this constructor and Load run it.
		/// </summary>
		public AlgorithmSource(AlgorithmInfo info): this(info.Data) {
			EnsureDataModelCompatibility();
		}


		public AlgorithmSource(Algorithm source): this(source.ExportContent()) {
		}


		/// <summary>
		/// Elements must be added before total positions are resolved, because GetElement indexes
		/// into the filled collection. Name and description are assigned to the fields directly, so
		/// SetName's checks do not apply on this path.
		/// </summary>
		internal AlgorithmSource(AlgorithmData source): this() {
			name = source.Name;
			description = source.Description;
			
			foreach(AlgorithmData.BurdenCostElement value in source.BurdenCostElements) {
				BurdenCostElements.Add(value);
			}
			
			foreach(AlgorithmData.COMDefinition value in source.COMDefinitions) {
				COMDefinitions.Add(value);
			}
			
			totalOverheadElement = GetElement(source.TotalOverheadPosition);
			totalGAElement = GetElement(source.TotalGAPosition);
			totalCostElement = GetElement(source.TotalCostPosition);
			totalFeeElement = GetElement(source.TotalFeePosition);
			totalCASElement = GetElement(source.TotalCASPosition);
			totalPriceElement = GetElement(source.TotalPricePosition);
			
			// The PP89 converter receives the whole data object and returns formula text. Other
			// formats take the stored formula with its newlines normalized.
			if(source.Format == AlgorithmFormatType.PP89) {
				Formula = PP89FormulaConverter.Invoke(source);
			} else {
				Formula = TextUtils.NormalizeNewLines(source.Formula);
			}
		}

		#endregion
		

		#region Public Properties

		public string Name {
			get {
				return name;
			}
			set {
				SetName(value);
			}
		}

		string name = string.Empty;


		public string Description {
			get {
				return description;
			}
			set {
				// The setter stores null as an empty string.
				description = value ?? string.Empty;
			}
		}

		string description = string.Empty;


		public BurdenCostElementSourceCollection BurdenCostElements { get; private set; }


		public COMDefinitionSourceCollection COMDefinitions { get; private set; }


		/// <summary>
		/// The formula is never null: every assignment either goes through this setter, which turns
		/// null into an empty string, or copies another instance's field.
		/// </summary>
		public string Formula {
			get {
				return formula;
			}
			set {
				if(value == null) {
					value = String.Empty;
				}
				
				if(formula == value) {
					return;
				}
				
				formula = value;
			}
		}

		string formula = string.Empty;

		#endregion

		
		#region Name Helpers 
		
		/// <summary>
		/// Checks run in order: null or whitespace is rejected, then the value is trimmed, the
		/// trimmed length is checked against 255, and finally the name rules and invalid characters
		/// are tested. For example, "  Rates  " is stored as "Rates".
		/// </summary>
		void SetName(string value) {
			if(string.IsNullOrWhiteSpace(value)) {
				throw new ProPricerException(BOPropertyExceptionMessage.NameRequired);
			}
			
			value = value?.Trim() ?? string.Empty;
			ValidateMaxLength(value);
			
			if(!BOPropertyUtils.IsValidName(value)) {
				throw new ProPricerException(BOPropertyExceptionMessage.InvalidName);
			}

			if(BOPropertyUtils.HasInvalidChar(value)) {
				throw new ProPricerException(BOPropertyExceptionMessage.InvalidCharacterName);
			}

			name = value;
		}
		
		#endregion
		
		
		#region Total elements
		
		#region Public Properties

		public BurdenCostElementSource TotalOverheadElement {
			get {
				return totalOverheadElement;
			}
			set {
				SetTotalElement(ref totalOverheadElement, value, BOPropertyDescription.TotalOverhead);
			}
		}


		public BurdenCostElementSource TotalGAElement {
			get {
				return totalGAElement;
			}
			set {
				SetTotalElement(ref totalGAElement, value, BOPropertyDescription.TotalGA);
			}
		}


		public BurdenCostElementSource TotalCostElement {
			get {
				return totalCostElement;
			}
			set {
				SetTotalElement(ref totalCostElement, value, BOPropertyDescription.TotalCost);
			}
		}


		public BurdenCostElementSource TotalFeeElement {
			get {
				return totalFeeElement;
			}
			set {
				SetTotalElement(ref totalFeeElement, value, BOPropertyDescription.TotalFee);
			}
		}


		public BurdenCostElementSource TotalCASElement {
			get {
				return totalCASElement;
			}
			set {
				SetTotalElement(ref totalCASElement, value, BOPropertyDescription.TotalCAS);
			}
		}


		public BurdenCostElementSource TotalPriceElement {
			get {
				return totalPriceElement;
			}
			set {
				SetTotalElement(ref totalPriceElement, value, BOPropertyDescription.TotalPrice);
			}
		}
		
		#endregion
		

		#region Protected Fields

		BurdenCostElementSource totalOverheadElement;

		BurdenCostElementSource totalGAElement;

		BurdenCostElementSource totalCostElement;

		BurdenCostElementSource totalFeeElement;

		BurdenCostElementSource totalCASElement;

		BurdenCostElementSource totalPriceElement;

		#endregion
		

		#region Helpers

		/// <summary>
		/// Does nothing when the reference is unchanged, including null to null. Otherwise it
		/// accepts only null or an element whose Owner is this instance, so a total can never point
		/// into another algorithm's element list.
		/// </summary>
		void SetTotalElement(ref BurdenCostElementSource field, BurdenCostElementSource value, string propertyDescription) {
			if(field == value) {
				return;
			}
			
			if(value != null && value.Owner != this) {
				throw new ProPricerException(BOPropertyExceptionMessage.InvalidValue);
			}

			field = value;
		}


		/// <summary>
		/// Adds errors to the list instead of throwing. A null value adds an error only when
		/// required is true. A non-null value adds an error only when expectedType is given and
		/// differs; the message names the expected type's text.
		/// </summary>
		void ValidateTotalElement(List<AlgorithmSourceError> errorList, BurdenCostElementSource value, string propertyDescription, bool required = false, BurdenCostElementType? expectedType = null) {
			if(value == null) {
				if(required) {
					errorList.Add(new AlgorithmSourceError(this, string.Format(BOPropertyExceptionMessage.PropertyRequired, propertyDescription)));
				}
			} else if(expectedType.HasValue && value.Type != expectedType.Value) {
				errorList.Add(new AlgorithmSourceError(this, string.Format(BOPropertyExceptionMessage.Algorithm_InvalidTotalElementType, propertyDescription, EnumTextProvider.GetText(expectedType.Value))));
			}
		}


		/// <summary>
		/// A missing position gives null. Unlike ReadTotalElement, there is no range check before
		/// indexing.
		/// </summary>
		BurdenCostElementSource GetElement(short? position) {
			if(!position.HasValue)	{
				return null;
			}

			return GetElement(position.Value);
		}
		
		
		BurdenCostElementSource GetElement(short position) {
			return BurdenCostElements[position];
		}
	
	
		/// <summary>
		/// Returns the element's Position narrowed to short, or null when there is no element.
		/// </summary>
		static short? GetPosition(BurdenCostElementSource element) {
			int? value = element?.Position;
			return value == null ? (short?)null : (short)value;
		}
		
		#endregion
		
		#endregion
		
		
		#region Notifications

		/// <summary>
		/// Only COM definitions are notified. Totals hold element objects rather than positions, so
		/// they follow a moved element without any update.
		/// </summary>
		internal void OnElementPositionChanged(BurdenCostElementSource element, int oldValue) {
			COMDefinitions.OnElementPositionChanged(element, oldValue);
		}


		/// <summary>
		/// Runs before removal, so COM definitions can still see the element while they react.
		/// </summary>
		internal void OnElementDeleting(BurdenCostElementSource element) {
			COMDefinitions.OnElementDeleting(element);
		}


		/// <summary>
		/// One element can serve as several totals. Each of the six references is compared
		/// separately, and every match is cleared.
		/// </summary>
		internal void OnElementDeleted(BurdenCostElementSource element) {
			if(totalOverheadElement == element) {
				totalOverheadElement = null;
			}
			
			if(totalGAElement == element) {
				totalGAElement = null;
			}
			
			if(totalCostElement == element) {
				totalCostElement = null;
			}
			
			if(totalFeeElement == element) {
				totalFeeElement = null;
			}
			
			if(totalCASElement == element) {
				totalCASElement = null;
			}
			
			if(totalPriceElement == element) {
				totalPriceElement = null;
			}
		}
		
		#endregion
		
		
		#region IAlgorithm implementation
		
		/// <summary>
		/// These explicit implementations expose the same collections and elements through
		/// read-only interface types. They are hidden in the debugger, where the public properties
		/// already show the same values.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		IBurdenCostElementCollection<IBurdenCostElement> IAlgorithm.BurdenCostElements {
			get {
				return BurdenCostElements;
			}
		}


		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		ICOMDefinitionCollection<ICOMDefinition> IAlgorithm.COMDefinitions {
			get {
				return COMDefinitions;
			}
		}


		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		IBurdenCostElement IAlgorithm.TotalOverheadElement {
			get {
				return totalOverheadElement;
			}
		}


		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		IBurdenCostElement IAlgorithm.TotalGAElement {
			get {
				return totalGAElement;
			}
		}


		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		IBurdenCostElement IAlgorithm.TotalCostElement {
			get {
				return totalCostElement;
			}
		}


		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		IBurdenCostElement IAlgorithm.TotalFeeElement {
			get {
				return totalFeeElement;
			}
		}


		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		IBurdenCostElement IAlgorithm.TotalCASElement {
			get {
				return totalCASElement;
			}
		}


		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		IBurdenCostElement IAlgorithm.TotalPriceElement {
			get {
				return totalPriceElement;
			}
		}
		
		#endregion


		#region Operations

		/// <summary>
		/// These are the XML attribute and element names. WriteContent writes the name, description
		/// and formula under literal strings equal to these keys, so changing a key alone would
		/// break reading files back.
		/// </summary>
		static class XKeys {

			public const string Name = "Name";

			public const string Description = "Description";

			public const string Formula = "Formula";
			
			public const string TotalOverheadElement = "TotalOverheadElement";
			
			public const string TotalGAElement = "TotalGAElement";

			public const string TotalCostElement = "TotalCostElement";
			
			public const string TotalFeeElement = "TotalFeeElement";
			
			public const string TotalCASElement = "TotalCASElement";

			public const string TotalPriceElement = "TotalPriceElement";

		}
		
		
		#region Validation

		/// <summary>
		/// Length comes from TextUtils.GetLength, and the exception message carries the limit.
		/// Default limit is 255.
		/// </summary>
		internal static void ValidateMaxLength(string value, int maxLength = 255) {
			if(TextUtils.GetLength(value) > maxLength) {
				throw new ProPricerException(
					string.Format(
						BOPropertyExceptionMessage.ValueMaxLengthExceeded,
						maxLength
					)
				);
			}
		}


		/// <summary>
		/// An empty element list reports only the no-elements error. When elements exist, the price
		/// total must be set and must be of Price type, and the formula must not be blank; the
		/// other totals are not checked. For example, one element with no price total and a blank
		/// formula gives two errors. A valid algorithm returns an empty list.
		/// </summary>
		public IReadOnlyList<AlgorithmSourceError> ValidateContent() {
			List<AlgorithmSourceError> errorList = new List<AlgorithmSourceError>();

			if(BurdenCostElements.Count == 0) {
				errorList.Add(new AlgorithmSourceError(this, BOPropertyExceptionMessage.Algorithm_NoElements));
			} else {
				ValidateTotalElement(errorList, totalPriceElement, BOPropertyDescription.TotalPrice, required: true, expectedType: BurdenCostElementType.Price);

				if(string.IsNullOrWhiteSpace(formula)) {
					errorList.Add(new AlgorithmSourceError(this, BOPropertyExceptionMessage.Algorithm_NoFormula));
				}
			}

			return errorList;
		}
		
		
		/// <summary>
		/// Compares content by position. Elements and COM definitions are compared pairwise in
		/// order, totals by position, and the formula by string equality. Name and description are
		/// ignored, so two algorithms that differ only by name are equal. The same elements in a
		/// different order are not equal.
		/// </summary>
		public bool ContentEquals(AlgorithmSource other) {
			if(other == null) {
				return false;
			}
			
			if(other == this) {
				return true;
			}
			
			if(BurdenCostElements.Count != other.BurdenCostElements.Count || COMDefinitions.Count != other.COMDefinitions.Count) {
				return false;
			}
			
			for(int i = 0; i < BurdenCostElements.Count; ++i) {
				if(!BurdenCostElements[i].ContentEquals(other.BurdenCostElements[i])) {
					return false;
				}
			}
			
			for(int i = 0; i < COMDefinitions.Count; ++i) {
				if(!COMDefinitions[i].ContentEquals(other.COMDefinitions[i])) {
					return false;
				}
			}
			
			if(GetPosition(totalOverheadElement) != GetPosition(other.totalOverheadElement)) {
				return false;
			}
			
			if(GetPosition(totalGAElement) != GetPosition(other.totalGAElement)) {
				return false;
			}
			
			if(GetPosition(totalCostElement) !=GetPosition(other.totalCostElement)) {
				return false;
			}
			
			if(GetPosition(totalFeeElement) != GetPosition(other.totalFeeElement)) {
				return false;
			}
			
			if(GetPosition(totalCASElement) != GetPosition(other.totalCASElement)) {
				return false;
			}
			
			if(GetPosition(totalPriceElement) != GetPosition(other.totalPriceElement)) {
				return false;
			}
			
			if(Formula != other.Formula) {
				return false;
			}
			
			return true;
		}
		
		#endregion
		
		
		void EnsureDataModelCompatibility() {
			if(!IsCompatibleWithDataModel()) {
				throw new ProPricerException("The algorithm is incompatible with the current data model.");
			}
		}
		
		
		/// <summary>
		/// Fails if any element type is unsupported. The algorithm is compiled only when the data
		/// model lacks work-schedule support, and it is rejected if the result reports
		/// work-schedule-related parameters.
		/// </summary>
		bool IsCompatibleWithDataModel() {
			if(BurdenCostElements.Any(e => !DataExtensions.IsSupported(e.Type))) {
				return false;
			}
			
			if(!DataModel.SupportsWorkSchedule) {
				if(Compiler.Invoke(this, true).UsesWorkScheduleRelatedParameters) {
					return false;
				}
			}
			
			return true;
		}



		#region Serialization
		
		/// <summary>
		/// Writes indented XML with tabs. Disposing the XmlWriter flushes it, but with default
		/// settings the caller's stream stays open.
		/// </summary>
		public void Save(Stream output) {
			Save(output, ToXElement());
		}
		
		
		static void Save(Stream output, XElement element) {
			using(XmlWriter writer = XmlWriter.Create(output, new XmlWriterSettings() {
				Indent = true,
				IndentChars = "\t"
			})) {
				element.Save(writer);
			}
		}
		

		XElement ToXElement() {
			XElement result = new XElement("Algorithm");
			WriteContent(result);
			return result;
		}

		
		/// <summary>
		/// Reads content, then checks compatibility. Because the name goes through the Name setter,
		/// a file with no Name attribute fails with the name-required exception.
		/// </summary>
		public static AlgorithmSource Load(Stream input) {
			return Load(LoadSource(input));
		}
		
		
		static AlgorithmSource Load(XElement source) {
			AlgorithmSource result = new AlgorithmSource();
			result.ReadContent(source);
			result.EnsureDataModelCompatibility();
			return result;
		}
		
		
		static XElement LoadSource(Stream input) {
			using(XmlReader reader = XmlReader.Create(input)) {
				return XElement.Load(reader);
			}
		}
		
		
		/// <summary>
		/// Name and description are omitted when empty. Each total is written as its element's
		/// Position, and ReadTotalElement later uses that value as an index into the element list.
		/// </summary>
		void WriteContent(XElement element) {
			if(!string.IsNullOrEmpty(Name)) {
				element.Add(new XAttribute("Name", Name));
			}

			if(!string.IsNullOrEmpty(Description)) {
				element.Add(new XAttribute("Description", Description));
			}
			
			BurdenCostElements.WriteContent(element);
			COMDefinitions.WriteContent(element);

			if(formula != null) {
				element.Add(new XElement("Formula", formula));
			}
			
			WriteTotalElement(element, totalOverheadElement, XKeys.TotalOverheadElement);
			WriteTotalElement(element, totalGAElement, XKeys.TotalGAElement);
			WriteTotalElement(element, totalCostElement, XKeys.TotalCostElement);
			WriteTotalElement(element, totalFeeElement, XKeys.TotalFeeElement);
			WriteTotalElement(element, totalCASElement, XKeys.TotalCASElement);
			WriteTotalElement(element, totalPriceElement, XKeys.TotalPriceElement);
		}
		
		
		void WriteTotalElement(XElement element, BurdenCostElementSource source, string name) {
			if(source != null) {
				element.Add(new XAttribute(name, XmlConvert.ToString(source.Position)));
			}
		}


		/// <summary>
		/// Elements must be read before the totals, because ReadTotalElement indexes the freshly
		/// read list. A missing Formula element leaves an empty formula through the setter.
		/// </summary>
		void ReadContent(XElement element) {
			Name = element.Attribute(XKeys.Name)?.Value;
			Description = element.Attribute(XKeys.Description)?.Value;

			BurdenCostElements.ReadContent(element);
			COMDefinitions.ReadContent(element);

			XElement formulaElement = element.Element(XKeys.Formula);
			Formula = formulaElement != null ? TextUtils.NormalizeNewLines(formulaElement.Value) : null;

			totalOverheadElement = ReadTotalElement(element, XKeys.TotalOverheadElement, BOPropertyDescription.TotalOverhead);
			totalGAElement = ReadTotalElement(element, XKeys.TotalGAElement, BOPropertyDescription.TotalGA);
			totalCostElement = ReadTotalElement(element, XKeys.TotalCostElement, BOPropertyDescription.TotalCost);
			totalFeeElement = ReadTotalElement(element, XKeys.TotalFeeElement, BOPropertyDescription.TotalFee);
			totalCASElement = ReadTotalElement(element, XKeys.TotalCASElement, BOPropertyDescription.TotalCAS);
			totalPriceElement = ReadTotalElement(element, XKeys.TotalPriceElement, BOPropertyDescription.TotalPrice);
		}
		
		
		/// <summary>
		/// A missing attribute gives null. A non-integer value makes XmlConvert throw. An
		/// out-of-range value throws with the property description; for example, "3" against three
		/// elements is rejected.
		/// </summary>
		BurdenCostElementSource ReadTotalElement(XElement element, string name, string description) {
			XAttribute attribute = element.Attribute(name);
			
			if(attribute == null) {
				return null;
			}
			
			int position = XmlConvert.ToInt32(attribute.Value);
			
			if(position < 0 || position >= BurdenCostElements.Count) {
				throw new ProPricerException(string.Format(BOPropertyExceptionMessage.Algorithm_TotalElementNotValid, description));
			}
			
			return BurdenCostElements[position];
		}
		
		#endregion


		/// <summary>
		/// Format is always written as PP92, so data that arrived as PP89 leaves with its converted
		/// formula text. A price total is required: without one, .Value on the null position
		/// throws, which ValidateContent reports in advance.
		/// </summary>
		AlgorithmData ExportContent() {
			AlgorithmData result = new AlgorithmData();
			
			result.DataFlags = CoreDataFlags.Master | CoreDataFlags.AccessTags | CoreDataFlags.Master1;
			result.Name = this.Name;
			result.Description = this.Description;
			result.Formula = this.Formula;
			result.Format = AlgorithmFormatType.PP92;

			result.BurdenCostElements = new DataContainer<AlgorithmData.BurdenCostElement>(BurdenCostElements.Count);
			
			foreach(BurdenCostElementSource source in BurdenCostElements) {
				result.BurdenCostElements.Add(source.data);
			}

			result.COMDefinitions = new DataContainer<AlgorithmData.COMDefinition>(COMDefinitions.Count);
			
			foreach(COMDefinitionSource source in COMDefinitions) {
				result.COMDefinitions.Add(source.data);
			}

			result.TotalOverheadPosition = GetPosition(totalOverheadElement);
			result.TotalCostPosition = GetPosition(totalCostElement);
			result.TotalGAPosition = GetPosition(totalGAElement);
			result.TotalCASPosition = GetPosition(totalCASElement);
			result.TotalFeePosition = GetPosition(totalFeeElement);
			result.TotalPricePosition = GetPosition(totalPriceElement).Value;

			return result;
		}
		

		public AlgorithmInfo ToAlgorithmInfo() {
			return new AlgorithmInfo(ExportContent());
		}
		#endregion
		

		#region Clone

		/// <summary>
		/// Rebuilds both collections from each item's data, then maps each total by position into
		/// the new list. The copy's totals therefore reference its own elements and pass the Owner
		/// check. Fields are copied directly, with no name validation or compatibility check.
		/// </summary>
		public AlgorithmSource Clone() {
			AlgorithmSource result = new AlgorithmSource();

			result.name = name;
			result.description = description;
			result.formula = formula;
			
			foreach(BurdenCostElementSource element in BurdenCostElements) {
				result.BurdenCostElements.Add(element.data);
			}
			
			foreach(COMDefinitionSource com in COMDefinitions) {
				result.COMDefinitions.Add(com.data);
			}

			result.totalOverheadElement = result.GetElement(GetPosition(totalOverheadElement));
			result.totalCostElement = result.GetElement(GetPosition(totalCostElement));
			result.totalGAElement = result.GetElement(GetPosition(totalGAElement));
			result.totalCASElement = result.GetElement(GetPosition(totalCASElement));
			result.totalFeeElement = result.GetElement(GetPosition(totalFeeElement));
			result.totalPriceElement = result.GetElement(GetPosition(totalPriceElement));

			return result;
		}


		#endregion
	}
	
	
	/// <summary>
	/// Pairs the object that produced an error with its message. In this code the source is always
	/// the algorithm being validated, and the internal constructor limits creation to this
	/// assembly.
	/// </summary>
	public sealed class AlgorithmSourceError {
		public readonly object Source;
		
		public readonly string Description;
		
		
		internal AlgorithmSourceError(object source, string description) {
			Source = source;
			
			Description = description;
		}
	}
}
