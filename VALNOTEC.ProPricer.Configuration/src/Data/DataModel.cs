/*
 * Answers feature questions from one fixed data model type, set here to Service. Each Supports
 * property compares Type against Contractor or Service. SupportsDirectRateOverride,
 * SupportsBurdenRateOverride and SupportsTPERateTable are the inverse of SupportsRateCard.
 * IsDefined lets enum members opt out through a SupportAttribute subclass.
 */
namespace VALNOTEC.ProPricer.Data
{
  public static class DataModel
  {
    /// <summary>
    /// With Service, the Service-gated flags are true and every Contractor-gated flag, including
    /// HasDefaultSpreadCurve, is false.
    /// </summary>
    public static readonly DataModelType Type =
      DataModelType.Service;

    public static bool IsDefined(
      System.Enum
      target
      )
    {
      SupportAttribute
        a =
          VALNOTEC.Core.EnumDescriptor
            .GetAttribute
              <SupportAttribute>(
                target
                );
      // A member with no SupportAttribute counts as defined; otherwise the attribute's Value
      // decides.
      return a == null || a.Value;
    }

    /// <summary>
    /// Abstract, so each concrete subclass supplies its own Value for IsDefined to read.
    /// </summary>
    public abstract class SupportAttribute
      : System.Attribute
    {
      public abstract bool Value
      {
        get;
      }
    }

    public static bool SupportsAccountingCalendar
    {
      get
      {
        return Type == DataModelType.Contractor;
      }
    }
    public static bool SupportsRateBand
    {
      get
      {
        return Type == DataModelType.Contractor;
      }
    }
    public static bool SupportsCompositeRate
    {
      get
      {
        return Type == DataModelType.Contractor;
      }
    }
    public static bool SupportsTMRate
    {
      get
      {
        return Type == DataModelType.Contractor;
      }
    }
    public static bool SupportsWorkSchedule
    {
      get
      {
        return Type == DataModelType.Service;
      }
    }
    public static bool SupportsRateModifier
    {
      get
      {
        return Type == DataModelType.Service;
      }
    }
    public static bool SupportsBurdenCap
    {
      get
      {
        return Type == DataModelType.Service;
      }
    }
    public static bool SupportsRateCard
    {
      get
      {
        return Type == DataModelType.Service;
      }
    }
    /// <summary>
    /// Under Service, SupportsRateCard is true, so this property and the next two return false.
    /// </summary>
    public static bool SupportsDirectRateOverride
    {
      get
      {
        return !SupportsRateCard;
      }
    }
    public static bool SupportsBurdenRateOverride
    {
      get
      {
        return !SupportsRateCard;
      }
    }
    public static bool SupportsTPERateTable
    {
      get
      {
        return !SupportsRateCard;
      }
    }
    public static bool SupportsCostBaseDate
    {
      get
      {
        return Type == DataModelType.Contractor;
      }
    }
    public static bool SupportsProject
    {
      get
      {
        return Type == DataModelType.Contractor;
      }
    }
    public static bool HasDefaultSpreadCurve
    {
      get
      {
        return Type == DataModelType.Contractor;
      }
    }
  }
}
