/*
 * Holds nine risk-assessment inputs and round-trips them through one XML element whose attributes
 * carry the values. GetXml starts from an empty <Data/> element and writes each field with its
 * name and default from the nested Names and Defaults classes. SetXml parses the given text, or
 * <Data/> when it is null or empty, and reads every field back with the same name and default.
 * Reset goes through SetXml with null, and Equals compares all nine fields.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.General;
using System.Xml;

namespace VALNOTEC.ProPricer.Data.Core
{
  internal struct CoreRiskAssessmentsData
  {
    #region Fields    
    internal double TechnicalConsiderationsValue;
    internal double TechnicalConsiderationsWeighting;
    internal double ManagementCostConsiderationsValue;
    internal double ManagementCostConsiderationsWeighting;
    internal double ContractRisk;
    internal double ProgressPaymentRate;
    internal int ContractLength;
    internal double AssignedEquipmentValue;
    internal double CostEfficiencyFactor;
    #endregion
    #region Methods    
    /// <summary>
    /// With null, CreateData yields a bare &lt;Data/&gt;, so each field is read from an element
    /// with no attributes, using the Defaults value passed alongside it, e.g. both weightings 0.5
    /// and everything else 0.
    /// </summary>
    internal void Reset()
    {
      SetXml(null);
    }
    /// <summary>
    /// Uses == on every field, so the doubles must match exactly; no tolerance is applied.
    /// </summary>
    internal bool Equals(CoreRiskAssessmentsData other)
    {
      return
        (
          TechnicalConsiderationsValue == other.TechnicalConsiderationsValue &&
          TechnicalConsiderationsWeighting == other.TechnicalConsiderationsWeighting &&
          ManagementCostConsiderationsValue == other.ManagementCostConsiderationsValue &&
          ManagementCostConsiderationsWeighting == other.ManagementCostConsiderationsWeighting &&
          ContractRisk == other.ContractRisk &&
          ProgressPaymentRate == other.ProgressPaymentRate &&
          ContractLength == other.ContractLength &&
          AssignedEquipmentValue == other.AssignedEquipmentValue &&
          CostEfficiencyFactor == other.CostEfficiencyFactor
        );
    }
    internal string GetXml()
    {
      var data = CreateData();
      data.WriteAttribute((double?)TechnicalConsiderationsValue, Names.TechnicalConsiderationsValue, Defaults.TechnicalConsiderationsValue);
      data.WriteAttribute((double?)TechnicalConsiderationsWeighting, Names.TechnicalConsiderationsWeighting, Defaults.TechnicalConsiderationsWeighting);
      data.WriteAttribute((double?)ManagementCostConsiderationsValue, Names.ManagementCostConsiderationsValue, Defaults.ManagementCostConsiderationsValue);
      data.WriteAttribute((double?)ManagementCostConsiderationsWeighting, Names.ManagementCostConsiderationsWeighting, Defaults.ManagementCostConsiderationsWeighting);
      data.WriteAttribute((double?)ContractRisk, Names.ContractRisk, Defaults.ContractRisk);
      data.WriteAttribute((double?)ProgressPaymentRate, Names.ProgressPaymentRate, Defaults.ProgressPaymentRate);
      // ContractLength is an int and is widened to double only for writing, e.g. 12 is written as
      // 12.0; SetXml reads it back into the int field.
      data.WriteAttribute((double?)ContractLength, Names.ContractLength, Defaults.ContractLength);
      data.WriteAttribute((double?)AssignedEquipmentValue, Names.AssignedEquipmentValue, Defaults.AssignedEquipmentValue);
      data.WriteAttribute((double?)CostEfficiencyFactor, Names.CostEfficiencyFactor, Defaults.CostEfficiencyFactor);
      // If nothing was added to <Data/>, null is returned rather than the empty element's markup,
      // so callers must expect a null result.
      return data.HasChildNodes || data.HasAttributes ? data.OuterXml : null;
    }
    internal void SetXml(string xml)
    {
      // Attributes are looked up under the same Names constants GetXml writes with; renaming a
      // constant changes both sides, and XML written under the old name would no longer be found.
      var data = CreateData(xml);
      data.ReadAttribute(out TechnicalConsiderationsValue, Names.TechnicalConsiderationsValue, Defaults.TechnicalConsiderationsValue);
      data.ReadAttribute(out TechnicalConsiderationsWeighting, Names.TechnicalConsiderationsWeighting, Defaults.TechnicalConsiderationsWeighting);
      data.ReadAttribute(out ManagementCostConsiderationsValue, Names.ManagementCostConsiderationsValue, Defaults.ManagementCostConsiderationsValue);
      data.ReadAttribute(out ManagementCostConsiderationsWeighting, Names.ManagementCostConsiderationsWeighting, Defaults.ManagementCostConsiderationsWeighting);
      data.ReadAttribute(out ContractRisk, Names.ContractRisk, Defaults.ContractRisk);
      data.ReadAttribute(out ProgressPaymentRate, Names.ProgressPaymentRate, Defaults.ProgressPaymentRate);
      data.ReadAttribute(out ContractLength, Names.ContractLength, Defaults.ContractLength);
      data.ReadAttribute(out AssignedEquipmentValue, Names.AssignedEquipmentValue, Defaults.AssignedEquipmentValue);
      data.ReadAttribute(out CostEfficiencyFactor, Names.CostEfficiencyFactor, Defaults.CostEfficiencyFactor);
    }
    /// <summary>
    /// Null and empty input both map to &lt;Data/&gt;; other text goes to XmlDocument.LoadXml,
    /// which throws XmlException on malformed markup. The root element's name is not checked.
    /// </summary>
    private static XmlElement CreateData(string xml = null)
    {
      var doc = new XmlDocument();
      doc.LoadXml(TextUtils.IsNullOrEmpty(xml) ? "<Data/>" : xml);
      return doc.DocumentElement;
    }
    #endregion
    #region Constants    
    /// <summary>
    /// Only the two weightings differ from zero, at 0.5 each.
    /// </summary>
    internal static class Defaults
    {
      internal const double TechnicalConsiderationsValue = 0.0;
      internal const double TechnicalConsiderationsWeighting = 0.5;
      internal const double ManagementCostConsiderationsValue = 0.0;
      internal const double ManagementCostConsiderationsWeighting = 0.5;
      internal const double ContractRisk = 0.0;
      internal const double ProgressPaymentRate = 0.0;
      internal const int ContractLength = 0;
      internal const double AssignedEquipmentValue = 0.0;
      internal const double CostEfficiencyFactor = 0.0;
    }
    internal static class Names
    {
      internal const string TechnicalConsiderationsValue = "TechnicalConsiderationsValue";
      internal const string TechnicalConsiderationsWeighting = "TechnicalConsiderationsWeighting";
      internal const string ManagementCostConsiderationsValue = "ManagementCostConsiderationsValue";
      internal const string ManagementCostConsiderationsWeighting = "ManagementCostConsiderationsWeighting";      
      internal const string ContractRisk = "ContractRisk";
      internal const string ProgressPaymentRate = "ProgressPaymentRate";
      internal const string ContractLength = "ContractLength";
      internal const string AssignedEquipmentValue = "AssignedEquipmentValue";
      internal const string CostEfficiencyFactor = "CostEfficiencyFactor";
    }
    #endregion
  }
}
