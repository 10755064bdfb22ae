/*
 * Groups the breakdown structure, task and travel that a travel estimate works with. The
 * constructor rejects null for each of the three.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
  using System;
  using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

  public sealed class TravelEstimateAggregateInfo
  {
    public TravelEstimateAggregateInfo(ProposalBreakdownStructure pbs, Task task, Travel travel)
    {
      this.PBS = pbs ?? throw new ArgumentNullException(nameof(pbs));
      this.Task = task ?? throw new ArgumentNullException(nameof(task));
      this.Travel = travel ?? throw new ArgumentNullException(nameof(travel));
    }

    /// <summary>
    /// This property has a public setter, so it can be changed after construction without the null
    /// check.
    /// </summary>
    public ProposalBreakdownStructure PBS { get; set; }
    
    public Task Task { get; private set; }
    
    public Travel Travel { get; private set; }
  }
}
