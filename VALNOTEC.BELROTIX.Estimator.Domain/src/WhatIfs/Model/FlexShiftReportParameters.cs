/*
 * Plain fields holding a flex-shift report's start and end offsets, distribution flag and curve
 * name.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model
{
  public sealed class FlexShiftReportParameters
  {
#pragma warning disable CS8618
    public int StartOffset;
    public int EndOffset;
    public bool KeepOriginalDistribution;
    public string Curve;
#pragma warning restore CS8618
  }
}
