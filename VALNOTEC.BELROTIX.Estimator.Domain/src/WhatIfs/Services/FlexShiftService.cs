/*
 * Applies a flex/shift what-if to a proposal. Start and end dates move by offsets counted in
 * months or days, following the proposal's date type. Each selected task's period moves with them,
 * and so do its resource and travel estimates, with every outcome recorded in a
 * FlexShiftProcessResult. FlexShiftAsync is the only entry point, and it stores parameters,
 * services and the result in instance fields that every private helper reads, so one instance must
 * not run two calls at once. With no task filter the proposal period itself is shifted; with a
 * filter, PreProcessTasks widens it around the shifted tasks. Permission failures abort the run;
 * any other failure is recorded as an Error status and processing continues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Services.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Utils;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.ProPricer.Data;

using Task = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Services {
	public sealed partial class FlexShiftService : IFlexShiftService {
		/// <summary>
		/// Resolves repositories and converter services on demand during a call; the constructor
		/// rejects null.
		/// </summary>
		private readonly IServiceProvider provider;

		/// <summary>
		/// True when no task filter was given. GetNewTaskPeriod reads it to decide how an inverted
		/// task period collapses.
		/// </summary>
		private bool applyToProposalPeriod;
		/// <summary>
		/// Stored per call so the permission checks and date helpers can read offsets, curve info
		/// and KeepOriginalDistribution without passing them around.
		/// </summary>
		private FlexShiftParameters parameters;

		/// <summary>
		/// These three services are assigned only after the early exit in FlexShiftAsync, so every
		/// helper assumes that exit was not taken.
		/// </summary>
		private IDurationConverterService conversionService;
		private DurationTimescaleConverterService timescaledService;
		private ISpreadResourceService spreadService;

		/// <summary>
		/// Collects task and estimate outcomes from FlexShiftAsync, PreProcessTasks and both
		/// estimate loops; it is recreated at the start of each call.
		/// </summary>
		private FlexShiftProcessResult result;

		public FlexShiftService(IServiceProvider provider) {
			this.provider = provider ?? throw new ArgumentNullException("provider");
		}

		/// <summary>
		/// Validates its input, optionally shifts the proposal period, builds the conversion and
		/// spread services, and then flex/shifts each task that passes the filter. Each task's
		/// estimates are handled inside FlexShiftTaskAsync.
		/// </summary>
		public async Task<FlexShiftProcessResult> FlexShiftAsync(Proposal proposal, FlexShiftParameters parameters) {
			if (proposal == null) {
				throw new ArgumentNullException("proposal");
			}

			if (parameters == null) {
				throw new ArgumentNullException("parameters");
			}

			// Task durations are offsets within the proposal period, so a proposal without one has
			// no dates to move.
			if (!proposal.HasPeriod) {
				throw new Exception("Only Proposals with Period can be Flex/Shift.");
			}

			// Captured before any FlexShift call so that each task's old calendar period is
			// computed against the original frame, as the task loop does.
			Period oldProposalPeriod = proposal.Period;

			this.parameters = parameters;

			result = new FlexShiftProcessResult(parameters);
			// Seeding the result with the proposal means even a no-op call returns its unchanged
			// period.
			result.Set(proposal, oldProposalPeriod, null);

			// Zero offsets and no curve change nothing, so the call returns before any repository
			// is touched.
			if (parameters.StartDateOffset == 0 && parameters.EndDateOffset == 0 && parameters.CurveInfo == null) {
				return result;
			}

			var taskRepository = provider.GetService<ITaskRepository>();
			var tasks = await taskRepository.FindAllAsync(proposal.Id);

			applyToProposalPeriod = parameters.TaskFilter == null;

			// A curve-only call leaves the proposal period alone. Example on a Month proposal
			// Jan–Dec: start -2 and end +1 give Nov of the prior year to Jan of the next. With
			// start +5 and end -8, the raw dates are Jun–Apr, and AdjustEnd turns them into
			// Jun–Jun.
			if (applyToProposalPeriod && (parameters.StartDateOffset != 0 || parameters.EndDateOffset != 0)) {
				EnsureCanEditProposalProperties();
				proposal.FlexShift(AdjustEnd(ApplyTo(proposal.Period)));
			}

			conversionService = provider.GetService<IDurationConverterService>();
			timescaledService = new DurationTimescaleConverterService(conversionService);

			var curveLibraryRepository = provider.GetService<ICurveLibraryRepository>();
			
			var curveLibrary = await curveLibraryRepository.FindByProposalAsync(proposal.Id);
			// A missing curve library stops the run before any task is changed, although the
			// proposal period may already have been shifted in memory.
			if (curveLibrary == null) {
				throw new CurveLibraryDataNotFoundException(proposal.Id);
			}

			// Curve weights come from a snapshot of the proposal's curve library, and every later
			// spread and total calculation uses this service.
			spreadService = new SpreadResourceService(new DefaultCurveWeightService(curveLibrary.GetSnapshot()));

			// Because the constraints affect the composition, so the constraints needs to be resize first.
			PreProcessTasks(proposal, tasks, parameters.TaskFilter);

			// Tasks rejected by the filter get no entry here; PreProcessTasks may already have
			// recorded them as InternalChange.
			foreach (var task in tasks) {
				var status = WhatIfStatus.NoChange;
				if (parameters.TaskFilter == null || parameters.TaskFilter(new TaskFilterData() { taskId = task.Id, pbsId = task.ProposalBreakdownStructure })) {
					string error = null;

					// Uses oldProposalPeriod, not proposal.Period, because the proposal may
					// already have been shifted at this point.
					Period oldTaskPeriod = conversionService.ConvertFrom(task.Duration, oldProposalPeriod);
					Period newTaskPeriod = oldTaskPeriod;
					Duration prevDuration = task.Duration;
					
					try {
						// Success only when the task's calendar period moved. Estimate changes
						// made inside are reported through their own result entries.
						newTaskPeriod = await FlexShiftTaskAsync(task, oldTaskPeriod, proposal);

						if (newTaskPeriod != oldTaskPeriod) {
							status = WhatIfStatus.Success;
						}
					} catch (Exception exc) {
						// A missing permission aborts the whole run. Any other exception becomes
						// an Error entry for this task alone.
						if (exc is EstimatorActivityForbiddenException) {
							throw exc;
						}

						error = exc.Message;
						status = WhatIfStatus.Error;
					} finally {
						// Runs for every selected task, even after an error. In that case
						// newTaskPeriod still equals the old period when the failure came before
						// it was assigned.
						result.Add(new TaskFlexShiftResult(task, oldTaskPeriod, newTaskPeriod, prevDuration, status, error));
					}

					error = null;
				}
			}

			return result;
		}

		/// <summary>
		/// Runs only when a filter is present. It computes the envelope of the current proposal
		/// period and the shifted periods of the filtered tasks. The envelope can only grow,
		/// because min and max start at the proposal's own bounds. Example on a Month proposal
		/// starting Jan 2024: a task with offset 2 and duration 3 (Mar–May), start offset -4 and
		/// end offset 0 gives start Jan+(2-4) = Nov 2023 and end Jan+(2+3+0-1) = May 2024. The
		/// proposal start therefore moves two months earlier.
		/// </summary>
		private void PreProcessTasks(Proposal proposal, IEnumerable<Task> tasks, Func<TaskFilterData, bool> taskFilter) {
			if (taskFilter == null) {
				return;
			}

			var unaffectedTasks = new List<Task>();

			DateTime newMinDate = proposal.Period.StartDate;
			DateTime newMaxDate = proposal.Period.EndDate;

			foreach (var task in tasks) {
				if (taskFilter(new TaskFilterData() { taskId = task.Id, pbsId = task.ProposalBreakdownStructure })) {
					var start = proposal.DateType == TimeUnit.Month
						   ? proposal.Period.StartDate.AddMonths(task.Duration.Offset.Value + parameters.StartDateOffset)
						   : proposal.Period.StartDate.AddDays(task.Duration.Offset.Value + parameters.StartDateOffset);
					var end = proposal.DateType == TimeUnit.Month
						   ? proposal.Period.StartDate.AddMonths(task.Duration.Offset.Value + (int)task.Duration.Value + parameters.EndDateOffset - 1)
						   : proposal.Period.StartDate.AddDays(task.Duration.Offset.Value + (int)task.Duration.Value + parameters.EndDateOffset - 1);

					if (start < newMinDate) newMinDate = start;
					if (end > newMaxDate) newMaxDate = end;
				} else {
					unaffectedTasks.Add(task);
				}
			}

			// Built in the proposal's own date type, so it compares directly with proposal.Period
			// below.
			var newProposalPeriod = new Period(newMinDate, newMaxDate, proposal.DateType);
			// If the envelope equals the current period, no proposal edit is needed and unaffected
			// tasks keep their offsets.
			if (newProposalPeriod != proposal.Period) {
				EnsureCanEditProposalProperties();

				var prevProposalPeriod = proposal.Period;

				proposal.FlexShift(newProposalPeriod);

				// The delta between the old and new proposal periods, paired with the new proposal
				// duration, is what every unaffected task is told about.
				var deltaAdj = new DurationAdjustment(prevProposalPeriod.GetDelta(newProposalPeriod), newProposalPeriod.GetDuration());

				foreach (var task in unaffectedTasks) {
					var prevDuration = task.Duration;

					// Read before OnConstraintChanged so that it reflects the task's calendar
					// dates under the previous proposal frame.
					var oldTaskPeriod = conversionService.ConvertFrom(task.Duration, prevProposalPeriod);

					task.OnConstraintChanged(proposal, deltaAdj);

					// Recomputed against the new frame; the difference from oldTaskPeriod becomes
					// the task's own adjustment below.
					var newTaskPeriod = conversionService.ConvertFrom(task.Duration, newProposalPeriod);

					var taskDeltaAdj = new DurationAdjustment(oldTaskPeriod.GetDelta(newTaskPeriod), task.Duration.Value);
					task.OnDurationChanged(taskDeltaAdj, prevDuration);
					// Recorded with the old period on both sides and InternalChange, because only
					// the task's stored offsets changed.
					result.Add(new TaskFlexShiftResult(task, oldTaskPeriod, oldTaskPeriod, prevDuration, WhatIfStatus.InternalChange, null));
				}
			}
		}

		/// <summary>
		/// All three Edit checks ask the caller-supplied resolver about one feature and throw
		/// EstimatorActivityForbiddenException when it returns false, which FlexShiftAsync lets
		/// escape.
		/// </summary>
		private void EnsureCanEditProposalProperties() {
			if (!parameters.PermissionResolver(FeatureId.ProposalProperties, PermissionSet.Edit)) {
				throw new EstimatorActivityForbiddenException();
			}
		}

		private void EnsureCanEditTasks() {
			if (!parameters.PermissionResolver(FeatureId.Tasks, PermissionSet.Edit)) {
				throw new EstimatorActivityForbiddenException();
			}
		}

		private void EnsureCanEditEstimates() {
			if (!parameters.PermissionResolver(FeatureId.ResourceEstimates, PermissionSet.Edit)) {
				throw new EstimatorActivityForbiddenException();
			}
		}

		/// <summary>
		/// Conflicted estimates throw inside the per-estimate try block, so they end up as Error
		/// entries and do not stop the run.
		/// </summary>
		private void EnsureCanProcessResourceEstimate(ResourceEstimate resourceEstimate) {
			if (resourceEstimate.HasConflictedValues) {
				throw new ResourceEstimateConflictedDataException(resourceEstimate);
			}
		}

		private void EnsureCanProcessTravelEstimate(TravelEstimate travelEstimate) {
			if (travelEstimate.HasConflictedData) {
				throw new TravelEstimateConflictedDataException(travelEstimate);
			}
		}

		/// <summary>
		/// Clamps an end that falls before the start to the start, which yields a one-unit period.
		/// Example: Jun–Apr becomes Jun–Jun.
		/// </summary>
		private Period AdjustEnd(RawFlexShiftDates rawDates) {
			DateTime end = rawDates.EndDate < rawDates.StartDate ? rawDates.StartDate : rawDates.EndDate;
			return new Period(rawDates.StartDate, end, rawDates.DateType);
		}

		/// <summary>
		/// Adds StartDateOffset to the start and EndDateOffset to the end, in months or days
		/// depending on the period's date type. Example on a Day period Mar 10–20 with +3 and -2:
		/// Mar 13–18. The result stays raw because the end may now lie before the start.
		/// </summary>
		private RawFlexShiftDates ApplyTo(Period period) {
			if (period.DateType == TimeUnit.Month) {
				return new RawFlexShiftDates(
					period.StartDate.AddMonths(parameters.StartDateOffset),
					period.EndDate.AddMonths(parameters.EndDateOffset),
					period.DateType);
			} else {
				return new RawFlexShiftDates(
					period.StartDate.AddDays(parameters.StartDateOffset),
					period.EndDate.AddDays(parameters.EndDateOffset),
					period.DateType);
			}
		}

		/// <summary>
		/// The task is rewritten, and Tasks edit permission required, only when its period changed.
		/// Its duration is rebuilt against proposal.Period, which may already be shifted. Estimates
		/// are processed in every case, so a curve-only call still reaches them.
		/// </summary>
		private async Task<Period> FlexShiftTaskAsync(Task task, Period oldTaskPeriod, Proposal proposal) {
			var newTaskPeriod = GetNewTaskPeriod(oldTaskPeriod, proposal.Period);
			if (oldTaskPeriod != newTaskPeriod) {
				var duration = conversionService.ConvertFrom(newTaskPeriod, proposal.Period);
				EnsureCanEditTasks();
				task.FlexShift(duration, oldTaskPeriod, newTaskPeriod);
			}

			await FlexShiftDetailsAsync(task, oldTaskPeriod, newTaskPeriod, proposal);

			return newTaskPeriod;
		}

		/// <summary>
		/// When the shifted end falls before the shifted start, a whole-proposal run places the
		/// start inside the new proposal period through Constrain. A filtered run instead keeps a
		/// one-unit period at the shifted start.
		/// </summary>
		private Period GetNewTaskPeriod(Period oldTaskPeriod, Period newPeriodConstraint) {
			var taskDates = ApplyTo(oldTaskPeriod);
			if (taskDates.EndDate < taskDates.StartDate) {
				return applyToProposalPeriod
					 ? newPeriodConstraint.Constrain(taskDates.StartDate)
					 : new Period(taskDates.StartDate, taskDates.StartDate, oldTaskPeriod.DateType);
			}
			return new Period(taskDates.StartDate, taskDates.EndDate, oldTaskPeriod.DateType);
		}

		/// <summary>
		/// The estimates permission is checked once per task, before any estimate is read. Resource
		/// estimates are always handled before travel estimates.
		/// </summary>
		private async System.Threading.Tasks.Task FlexShiftDetailsAsync(Task task, Period oldConstrintPeriod, Period newConstraintPeriod, Proposal proposal) {
			EnsureCanEditEstimates();
			await FlexShiftResourceEstimatesAsync(task, oldConstrintPeriod, newConstraintPeriod, proposal);
			await FlexShiftTravelEstimatesAsync(task, oldConstrintPeriod, newConstraintPeriod, proposal);
		}

		/// <summary>
		/// For each resource estimate, it works out the old effective period and total, then either
		/// only re-anchors the duration or cuts or relocates the distribution. It records one
		/// result per estimate, including the estimate's rate type.
		/// </summary>
		private async System.Threading.Tasks.Task FlexShiftResourceEstimatesAsync(Task task, Period oldConstraintPeriod, Period newConstraintPeriod, Proposal proposal) {
			var resourceEstimateRepository = provider.GetService<IResourceEstimateRepository>();
			var aliasRepository = provider.GetService<IResourceAliasRepository>();

			var estimates = resourceEstimateRepository.FindByTaskAsync(task.Id).Result;

			string rateType = null;
			foreach (var estimate in estimates) {
				var status = WhatIfStatus.NoChange;
				string error = null;

				// Only Variable estimates take the timescaled conversion path.
				var timescale = estimate.Method == SpreadMethod.Variable;
				Period unitCompletePeriod = timescaledService.ConvertFrom(estimate.Duration, oldConstraintPeriod, proposal.FiscalOffset, timescale, proposal.Timescale);
				// For Variable estimates, the full period is narrowed to the span actually covered
				// by discrete values.
				Period oldEstimatePeriod = GetEffectivePeriod(unitCompletePeriod, oldConstraintPeriod, estimate, proposal.Timescale, proposal.DateType, proposal.FiscalOffset);
				Period newEstimatePeriod = oldEstimatePeriod;
				var info = await SpreadCalculationInfoStrategies.Create(provider, estimate).GetInfoAsync(estimate.IsEquivalentHeads);

				// Taken before any change so the result can show the amount before and after.
				double previousTotalAmout = GetTotalSpreadAmount(info, spreadService);
				double totalAmount = previousTotalAmout;
				
				try {
					var alias = aliasRepository.FindByAsync(estimate.Alias).Result ?? throw new ResourceAliasNotFoundException(estimate.Alias);
					rateType = (string)GetResourceAliasRateType(alias);

					// When the start moves earlier or stays and the end moves later or stays, with
					// no curve and no request to keep the distribution, the window only grows. The
					// estimate is then re-anchored to the new constraint rather than
					// redistributed.
					if (parameters.StartDateOffset <= 0 && parameters.EndDateOffset >= 0 && parameters.CurveInfo == null && !parameters.KeepOriginalDistribution) {
						AdjustEstimateDuration(estimate, oldConstraintPeriod, newConstraintPeriod, proposal.Timescale, proposal.FiscalOffset, true);
						status = WhatIfStatus.InternalChange;
					} else {
						EnsureCanProcessResourceEstimate(estimate);
						Func<ResourceEstimate, System.Threading.Tasks.Task> onDeleteCallback = async e => await resourceEstimateRepository.DeleteAsync(e);
						// A null return means the estimate became empty and its delete callback
						// has run.
						newEstimatePeriod = await FlexShiftCoreAsync(info, estimate, oldEstimatePeriod, oldConstraintPeriod, newConstraintPeriod, parameters.Precision, proposal, () => ResourceEstimate.DeleteAsync(estimate, onDeleteCallback));
						// A curve applied to a curve-method estimate counts as Success even when
						// its period is unchanged.
						if (newEstimatePeriod != oldEstimatePeriod || (!parameters.KeepOriginalDistribution && parameters.CurveInfo != null && estimate.Info.Method.IsCurveMethod())) {
							status = WhatIfStatus.Success;

							if (newEstimatePeriod != null) {
								// For non-monthly timescales, the period is turned into frames of
								// the date type, moved by the fiscal offset, converted to the
								// proposal's timescale unit and turned back into a Period. Only
								// then does it update the spread info.
								var toSpreadPeriod = info.Timescale != Data.Proposal.Timescale.Month
									 ? ConvertFrom(ToTimescaled(ConvertFrom(newEstimatePeriod, proposal.DateType), proposal.FiscalOffset, proposal.Timescale.Unit()))
									 : newEstimatePeriod;

								info.UpdatePeriod(toSpreadPeriod);
							}
						}
					}

					// A deleted estimate reports a total of zero.
					totalAmount = newEstimatePeriod != null ? GetTotalSpreadAmount(info, spreadService) : 0;
				} catch (Exception exc) {
					error = exc.Message;
					status = WhatIfStatus.Error;
				} finally {
					result.Add(new FlexShiftResourceEstimateResult(estimate, previousTotalAmout, totalAmount, rateType, status, newEstimatePeriod == null, error));
				}

				error = null;
			}
		}

		/// <summary>
		/// Mirrors the resource loop for travel estimates. Differences: no alias lookup, precision
		/// 0 through FlexShiftCore, Success only when the period moved, and a yearly conversion for
		/// non-monthly spreads. It also captures each estimate's previous distribution for the
		/// result.
		/// </summary>
		private async System.Threading.Tasks.Task FlexShiftTravelEstimatesAsync(Task task, Period oldConstraintPeriod, Period newConstraintPeriod, Proposal proposal) {
			var travelEstimateRepository = provider.GetService<ITravelEstimateRepository>();
			var estimates = travelEstimateRepository.FindByTaskAsync(task.Id).Result;

			var travelRateTableRepository = provider.GetService<ITravelRateTableRepository>();
			var trt = travelRateTableRepository.FindByProposalAsync(proposal.Id).Result;

			foreach (var estimate in estimates) {
				var status = WhatIfStatus.NoChange;
				string error = null;

				Period unitCompletePeriod = timescaledService.ConvertFrom(estimate.Duration, oldConstraintPeriod, proposal.FiscalOffset, estimate.Method == SpreadMethod.Variable, proposal.Timescale);
				Period oldEstimatePeriod = GetEffectivePeriod(unitCompletePeriod, oldConstraintPeriod, estimate, proposal.Timescale, proposal.DateType, proposal.FiscalOffset);
				Period newEstimatePeriod = oldEstimatePeriod;
				var info = await SpreadCalculationInfoStrategies.Create(provider, estimate).GetInfoAsync(false);

				var previousDistribution = new Dictionary<DateTime, double>();
				// The previous distribution is captured only when the travel rate table has a
				// timescale set; otherwise the result gets an empty dictionary.
				if (trt.Timescale != default(TimeUnit)) {
					var completePreviosPeriod = timescaledService.ConvertFrom(estimate.Duration, oldConstraintPeriod, proposal.FiscalOffset, estimate.Method == SpreadMethod.Variable, proposal.Timescale);

					IEnumerable<SpreadValue> values;
					// Curve and Load estimates have no stored per-period values, so their
					// distribution comes from the spread service; others use their discretes.
					if (estimate.Info.HasCurve || estimate.Info.Method == SpreadMethod.Load) {
						var resultValues = spreadService.GetSpreadDistribution(info);
						values = resultValues;
					} else {
						values = estimate.GetDiscreteValues();
					}

					// Each value's position is turned into a calendar date in the proposal's
					// timescale, taking the fiscal offset into account.
					previousDistribution = values.ToDictionary(d => completePreviosPeriod.GetDate(d.Position, proposal.Timescale.Unit(), proposal.FiscalOffset).Value, d => d.Value);
				}

				double previousTotalAmout = GetTotalSpreadAmount(info, spreadService);
				double totalAmount = previousTotalAmout;

				try {
					if (parameters.StartDateOffset <= 0 && parameters.EndDateOffset >= 0 && parameters.CurveInfo == null && !parameters.KeepOriginalDistribution) {
						AdjustEstimateDuration(estimate, oldConstraintPeriod, newConstraintPeriod, proposal.Timescale, proposal.FiscalOffset, true);
						status = WhatIfStatus.InternalChange;
					} else {
						EnsureCanProcessTravelEstimate(estimate);
						Func<TravelEstimate, System.Threading.Tasks.Task> onDeleteCallback = async e => await travelEstimateRepository.DeleteAsync(e);
						newEstimatePeriod = await FlexShiftCore(info, estimate, oldEstimatePeriod, oldConstraintPeriod, newConstraintPeriod, proposal, () => TravelEstimate.DeleteAsync(estimate, onDeleteCallback));
						if (newEstimatePeriod != oldEstimatePeriod) {
							status = WhatIfStatus.Success;

							if (newEstimatePeriod != null) {
								var toSpreadPeriod = info.Timescale != Data.Proposal.Timescale.Month
									? ConvertFrom(ToTimescaled(ConvertFrom(newEstimatePeriod, proposal.DateType), proposal.FiscalOffset, TimeUnit.Year))
									: newEstimatePeriod;

								info.UpdatePeriod(toSpreadPeriod);
							}
						}
					}

					totalAmount = newEstimatePeriod != null ? GetTotalSpreadAmount(info, spreadService) : 0;
				} catch (Exception exc) {
					error = exc.Message;
					status = WhatIfStatus.Error;
				} finally {
					result.Add(new FlexShiftTravelEstimateResult(estimate, previousTotalAmout, totalAmount, previousDistribution, status, newEstimatePeriod == null, error));
				}

				error = null;
			}
		}

		/// <summary>
		/// A rate band, when present, decides the rate type; otherwise the resource's input type is
		/// used.
		/// </summary>
		private StandardName GetResourceAliasRateType(ResourceAlias alias) {
			if (!alias.Identity.RateBand.HasValue) {
				return alias.Identity.Resource.InputType;
			} else {
				return alias.Identity.RateBand.InputType;
			}
		}

		/// <summary>
		/// Non-Variable estimates keep their length, lose delta from their offset and take the new
		/// constraint length. Example: offset 4 with a delta of 2 becomes offset 2. Variable
		/// estimates have their discretes moved by the negated delta in timescale units, cut to the
		/// constraint's length when requested, and then span the whole new constraint from offset
		/// 0.
		/// </summary>
		private void AdjustEstimateDuration(ISpreadContainer estimate, Period oldConstraintPeriod, Period newConstraintPeriod, Data.Proposal.Timescale timescale, int fiscalOffset, bool cutOutsidePeriodValues = false) {
			var delta = oldConstraintPeriod.GetDelta(newConstraintPeriod);

			if (estimate.Info.Method != SpreadMethod.Variable) {
				var offset = new DurationOffset(estimate.Info.Duration.Offset.Value - delta.Value);
				estimate.FlexShift(new Duration(estimate.Info.Duration.Value, offset, new DurationConstraint((int)newConstraintPeriod.GetDuration())));
			} else {
				// The constraint length is counted in months, or in fiscal years after the
				// fiscal-offset shift for a yearly timescale, so that it matches the units of the
				// discrete positions.
				var constrain = newConstraintPeriod.ConvertTo(TimeUnit.Month);
				if (timescale == Data.Proposal.Timescale.Year) {
					constrain = constrain.Shift(fiscalOffset).ConvertTo(TimeUnit.Year);
				}
				delta = oldConstraintPeriod.GetDelta(constrain, timescale.Unit());
				estimate.FlexShiftDiscretes((int)DeltaAdjustment.Negate(delta), (int)constrain.GetDuration(), cutOutsidePeriodValues);
				estimate.FlexShift(new Duration(newConstraintPeriod.GetDuration(), (DurationOffset)0, new DurationConstraint((int)newConstraintPeriod.GetDuration())));
			}
		}

		/// <summary>
		/// Travel-estimate entry point; it uses precision 0 and otherwise defers entirely to
		/// FlexShiftCoreAsync.
		/// </summary>
		private async Task<Period> FlexShiftCore(SpreadCalculationInfo info, ISpreadContainer container, Period oldEstimatePeriod, Period oldConstraintPeriod, Period newConstraintPeriod, Proposal proposal, Func<System.Threading.Tasks.Task> onDeleteAsync = null) {
			return await FlexShiftCoreAsync(info, container, oldEstimatePeriod, oldConstraintPeriod, newConstraintPeriod, new ProposalResourceDecimalPrecision(0), proposal, onDeleteAsync);
		}

		/// <summary>
		/// A Variable estimate with no discrete amount is left unchanged. Otherwise the
		/// distribution is cut to the new window when there is no curve and no request to keep it,
		/// and relocated in the other cases.
		/// </summary>
		private async Task<Period> FlexShiftCoreAsync(SpreadCalculationInfo info, ISpreadContainer container, Period oldEstimatePeriod, Period oldConstraintPeriod, Period newConstraintPeriod, ProposalResourceDecimalPrecision precision, Proposal proposal, Func<System.Threading.Tasks.Task> onDeleteAsync = null) {
			if (container.Info.Method == SpreadMethod.Variable && container.DiscreteAmount == 0) {
				return oldEstimatePeriod;
			}

			if (!parameters.KeepOriginalDistribution && parameters.CurveInfo == null) {
				return await CutDistributionAsync(container, oldEstimatePeriod, oldConstraintPeriod, newConstraintPeriod, precision, info, proposal.FiscalOffset, onDeleteAsync);
			} else {
				return RelocateDistribution(info, container, oldEstimatePeriod, oldConstraintPeriod, newConstraintPeriod, proposal);
			}
		}

		/// <summary>
		/// Returns the estimate's surviving period, or null after deleting it. An estimate fully
		/// inside the new constraint is only re-anchored. One entirely outside is deleted. A
		/// partial overlap is either re-spread over the overlap or has its outside values cleared.
		/// The estimate is deleted if nothing remains.
		/// </summary>
		private async Task<Period> CutDistributionAsync(ISpreadContainer container, Period oldEstimatePeriod, Period oldConstraintPeriod, Period newConstraintPeriod, ProposalResourceDecimalPrecision precision, SpreadCalculationInfo info, int fiscalOffset, Func<System.Threading.Tasks.Task> onDeleteAsync = null) {
			Period estimatePeriod = oldEstimatePeriod.Intersect(newConstraintPeriod);

			if (oldEstimatePeriod == estimatePeriod) {
				AdjustEstimateDuration(container, oldConstraintPeriod, newConstraintPeriod, info.Timescale, fiscalOffset, true);
				return estimatePeriod;
			}
			if (estimatePeriod == null) {
				if (onDeleteAsync != null) {
					await onDeleteAsync();
				}
				return null;
			}

			estimatePeriod = estimatePeriod.Intersect(oldEstimatePeriod);

			// If the estimated period is totally inside the constraint period then exit.
			if (oldEstimatePeriod == estimatePeriod) {
				AdjustEstimateDuration(container, oldConstraintPeriod, newConstraintPeriod, info.Timescale, fiscalOffset, true);
				return estimatePeriod;
			}

			// Loading methods other than Variable are re-spread over the clipped period. The rest
			// fall through to value clearing.
			if (container.Info.Method != SpreadMethod.Variable && container.Info.Method.IsLoadingMethod()) {
				SetSpreadPeriod(container, estimatePeriod, newConstraintPeriod);
			} else {
				ClearOutsidePeriods(container, oldConstraintPeriod, newConstraintPeriod, precision, info, fiscalOffset, oldEstimatePeriod, estimatePeriod);
			}

			// Both the spread amount and the discretes must be zero before the estimate counts as
			// empty.
			if (container.Info.Amount == 0 && container.DiscreteAmount == 0) {
				if (onDeleteAsync != null) {
					await onDeleteAsync();
				}
				return null;
			}

			return estimatePeriod;
		}

		// Spread methods are first turned into their per-period values (method None), so the
		// values can follow the constraint as discretes; values before the new start are cut by
		// the shift and those past its end are cleared after it.
		private void ClearOutsidePeriods(ISpreadContainer container, Period oldConstraintPeriod, Period newConstraintPeriod, ProposalResourceDecimalPrecision precision, SpreadCalculationInfo info, int fiscalOffset, Period oldEstimatePeriod, Period estimatePeriod) {
			// Variable estimates already hold discretes, so only spread methods need conversion,
			// using the offset in timescale units from GetOffset.
			if (container.Info.Method != SpreadMethod.Variable) {
				var spread = spreadService.GetSpreadDistribution(info);
				container.AssignNoneMethod(spread, GetOffset(container.Info.Duration, oldConstraintPeriod, info.Timescale));
			}

			AdjustEstimateDuration(container, oldConstraintPeriod, newConstraintPeriod, info.Timescale, fiscalOffset, true);

			var constrain = newConstraintPeriod.ConvertTo(TimeUnit.Month);
			if (info.Timescale == Data.Proposal.Timescale.Year) {
				constrain = constrain.Shift(fiscalOffset).ConvertTo(TimeUnit.Year);
			}
			// Keeps positions from 0 up to the constraint length in timescale units, computed as
			// in AdjustEstimateDuration.
			container.ClearOutside(0, (int)constrain.GetDuration());
		}

		/// <summary>
		/// Moves the estimate's period by the same offsets. With a curve and no request to keep the
		/// distribution, a curve-method estimate is re-spread with WeightedAvg at its current
		/// total. Variable estimates are redistributed only when the constraint length changes or
		/// the timescale unit differs from the date type. Otherwise their discretes stay and the
		/// relocated period is returned.
		/// </summary>
		private Period RelocateDistribution(SpreadCalculationInfo info, ISpreadContainer container, Period oldEstimatePeriod, Period oldConstraintPeriod, Period newConstraintPeriod, Proposal proposal) {
			// It's not possible to show outside values so relocating.
			var newEstimatePeriod = RelocatePeriod(oldEstimatePeriod, newConstraintPeriod, proposal.Timescale, container.DiscreteAmount > 0);

			if (!parameters.KeepOriginalDistribution && parameters.CurveInfo != null && container.Info.Method.IsCurveMethod()) {
				double amount = GetTotalSpreadAmount(info, spreadService);
				container.SetAmount(amount, parameters.CurveInfo, SpreadMethod.WeightedAvg);
			}

			// The old estimated time period is inside the new time period limits.
			if (oldEstimatePeriod == newEstimatePeriod) {
				// No cut flag here, so discrete values outside the new constraint are kept while
				// the estimate is re-anchored.
				AdjustEstimateDuration(container, oldConstraintPeriod, newConstraintPeriod, proposal.Timescale, proposal.FiscalOffset);
				return newEstimatePeriod;
			}

			// All or part of the old values were relocated to buffer periods.
			if (container.Info.Method != SpreadMethod.Variable) {
				SetSpreadPeriod(container, newEstimatePeriod, newConstraintPeriod);
			} else if (oldConstraintPeriod.GetDuration() != newConstraintPeriod.GetDuration() || info.Timescale.Unit() != proposal.DateType) {
				var completePreviosPeriod = oldEstimatePeriod.TimePeriod;
				var completeNewPeriod = newEstimatePeriod.TimePeriod;
				var timescaledConstraintPeriod = ToTimescaled(completePreviosPeriod, proposal.FiscalOffset, proposal.Timescale.Unit());
				var prevDistributionValues = container.GetDiscreteValues();
				// One slot per timescale frame of the old estimate period. Positions are stored
				// relative to the first discrete's position.
				var array = new double[timescaledConstraintPeriod.Duration];
				var offset = prevDistributionValues.FirstOrDefault()?.Position ?? 0;
				var newValues = new List<SpreadValue>();

				var durationByMonth = timescaledService.ConvertFrom(newConstraintPeriod, newConstraintPeriod);

				// When timescale and date type match, positions map straight onto slots.
				// GetFlexDiscreteSpread then stretches or squeezes the array to the new period's
				// length.
				if (info.Timescale.Unit() == proposal.DateType) {

					foreach (var v in prevDistributionValues) {
						array[v.Position - offset] = v.Value;
					}

					container.ClearDiscretes();
					container.FlexShift(durationByMonth);

					array = spreadService.GetFlexDiscreteSpread(array, (int)newEstimatePeriod.GetDuration());
					// Keeps the first written position inside the new array. Example: offset 7
					// with 5 values gives 4.
					offset = AdjustOffset(offset, array.Length);
					newValues = ToPositions(array, offset).ToList();
				} else {
					// With differing units, each old position is mapped to its frame in the old
					// constraint, and that frame's distance from the estimate's first frame gives
					// the slot.
					var limitFitPreviousFrame = timescaledConstraintPeriod.Start.Value;
					var prevFrames = GetConstrainTimeFrames(oldConstraintPeriod, proposal.FiscalOffset, info.Timescale.Unit());
					foreach (var v in prevDistributionValues) {
						var prevFrame = prevFrames[v.Position];
						array[prevFrame - limitFitPreviousFrame] = v.Value;
					}

					container.ClearDiscretes();
					container.FlexShift(durationByMonth);

					array = spreadService.GetFlexDiscreteSpread(array, proposal.Timescale, oldEstimatePeriod.ShiftMonths(proposal.FiscalOffset).TimePeriod, completeNewPeriod);

					// The array is spread over monthly frames starting at the new period's first
					// month plus the fiscal offset. It is then compressed into the proposal's
					// timescale and re-indexed by the frames of the new constraint.
					var compressedSpread = spreadService.GetCompressMonthlySpread(ToPeriods(array, completeNewPeriod.ConvertTo(TimeUnit.Month).Start.Value + proposal.FiscalOffset), proposal.Timescale.Unit());
					var newFrames = GetConstrainTimeFrames(newConstraintPeriod, proposal.FiscalOffset, proposal.Timescale.Unit());
					newValues = compressedSpread.Select(p => new SpreadValue(newFrames.IndexOf(p.Key), p.Value)).ToList();
				}

				UpdateBufferPeriods(container, newValues, info.Precision);

				// After redistribution, the estimate is reported as covering the whole new
				// constraint.
				newEstimatePeriod = newConstraintPeriod;
			}

			return newEstimatePeriod;
		}

		private int AdjustOffset(int offset, int length) {
			return Math.Min(offset, length - 1);
		}

		// Buffer Distribution
		private void UpdateBufferPeriods(ISpreadContainer target, IEnumerable<SpreadValue> spreadValues, ProposalResourceDecimalPrecision precision) {
			// Writes each value one step late. A value is held in e3 and written, rounded, at its
			// position when the next value arrives; the last one is written after the loop.
			// Zero-rounded values are skipped. Example: (3, 1.5) and (4, 2.5) write position 3
			// while handling position 4, then position 4 at the end.
			bool running = false;
			double e1 = 0, e2 = 0, e3 = 0;

			// One rounder is shared by all values of this container.
			var rounder = new PPMath.TotalRounder((int)(byte)precision);

			int offset = -1;
			foreach (var spreadValue in spreadValues) {
				var pos = spreadValue.Position;
				var val = spreadValue.Value;

				if (running) {
					//
					// Assign buffer values
					//
					e3 += e2;
					var rounded = rounder.Round(e3);
					if (rounded != 0) {
						target.SetDiscrete(new SpreadValue(offset, rounded));
					}
				} else {
					running = true;
				}

				e3 = val;
				offset = pos;
				e2 = e1;
				e1 = 0;
			}

			if (running) {
				e3 += e2 + e1;
				var rounded = rounder.Round(e3);
				if (rounded != 0) {
					target.SetDiscrete(new SpreadValue(offset, rounded));
				}
			}
		}

		/// <summary>
		/// Positions count up from offset. Example: offset 2 and [5, 6] give (2, 5) and (3, 6).
		/// </summary>
		private IEnumerable<SpreadValue> ToPositions(double[] values, int offset) {
			for (int i = 0; i < values.Length; ++i) {
				yield return new SpreadValue(i + offset, values[i]);
			}
		}

		/// <summary>
		/// Same shift as GetNewTaskPeriod, except that an inverted result is always placed inside
		/// the new constraint.
		/// </summary>
		private Period RelocatePeriod(Period oldEstimatePeriod, Period newConstraintPeriod, Data.Proposal.Timescale timescale, bool isDiscrete) {
			var taskDates = ApplyTo(oldEstimatePeriod);
			if (taskDates.EndDate < taskDates.StartDate) {
				return newConstraintPeriod.Constrain(taskDates.StartDate);
			} else {
				return new Period(taskDates.StartDate, taskDates.EndDate, oldEstimatePeriod.DateType);
			}
		}

		/// <summary>
		/// Rebuilds the duration as a position within the constraint, so the spread method
		/// recomputes over the new period.
		/// </summary>
		private void SetSpreadPeriod(ISpreadContainer container, Period newEstimatePeriod, Period newConstrainPeriod) {
			Duration duration = timescaledService.ConvertFrom(newEstimatePeriod, newConstrainPeriod);
			container.FlexShift(duration);
		}

		/// <summary>
		/// A yearly timescale gives one Jan-1 frame per year from the fiscally shifted start year
		/// to the fiscally shifted end year. Example: Oct 2024–Mar 2026 with offset 3 gives 2025
		/// and 2026. Any other timescale gives one frame per month, inclusive. Example: Nov
		/// 2024–Feb 2025 gives 12+2-11 = 3, so four frames.
		/// </summary>
		private IList<TimeFrame> GetConstrainTimeFrames(Period oldConstrainPeriod, int fiscalOffset, TimeUnit timescale) {
			var frames = new List<TimeFrame>();
			int startYear;
			if (timescale == TimeUnit.Year) {
				startYear = oldConstrainPeriod.StartDate.AddMonths(fiscalOffset).Year;
				for (; startYear <= oldConstrainPeriod.EndDate.AddMonths(fiscalOffset).Year; startYear++) {
					frames.Add(new TimeFrame(new DateTime(startYear, 1, 1), timescale));
				}
			} else {
				Period timescaledConstrainPeriod = oldConstrainPeriod.ConvertTo(timescale);
				int numMonths = ((timescaledConstrainPeriod.EndDate.Year - timescaledConstrainPeriod.StartDate.Year) * 12)
								 + timescaledConstrainPeriod.EndDate.Month
								 - timescaledConstrainPeriod.StartDate.Month;

				for (int i = 0; i <= numMonths; i++) {
					frames.Add(new TimeFrame(timescaledConstrainPeriod.StartDate.AddMonths(i), timescale));
				}
			}

			return frames;
		}

		/// <summary>
		/// Load estimates multiply their per-unit amount by the number of months or calendar years
		/// covered, inclusive. Example: 100 per month over Mar–Aug gives 600. Variable estimates
		/// sum their discretes. Other methods ask the spread service.
		/// </summary>
		private static double GetTotalSpreadAmount(SpreadCalculationInfo info, ISpreadResourceService spreadService) {
			double totalSpreadAmount;

			if (info.Spread.Info.Method == SpreadMethod.Load) {
				double duration = (info.Timescale == Data.Proposal.Timescale.Month)
					 ? info.Period.ConvertTo(TimeUnit.Month).GetDuration().Value
					 : info.Period.EndDate.Year - info.Period.StartDate.Year + 1;
				totalSpreadAmount = duration * info.Spread.Info.Amount;
			} else {
				if (info.Spread.Info.Method == SpreadMethod.Variable) {
					totalSpreadAmount = info.Spread.DiscreteAmount;
				} else {
					totalSpreadAmount = spreadService.GetTotalSpreadAmount(info);
				}
			}

			return totalSpreadAmount;
		}

		/// <summary>
		/// Non-Variable estimates keep the given period. Variable ones run from the date of the
		/// first discrete to the date of the last, converted to the date type, shifted back by the
		/// fiscal offset and clipped to the constraint.
		/// </summary>
		private Period GetEffectivePeriod(Period period, Period contrainingPeriod, ISpreadContainer estimate, Data.Proposal.Timescale timescale, TimeUnit timeUnit, int fiscalOffset) {
			if (estimate.Info.Method != SpreadMethod.Variable) {
				return period;
			}

			var distribution = estimate.GetDiscreteValues();
			var firstValue = distribution.First();
			var lastValue = distribution.Last();

			var start = period.GetDate(firstValue.Position, timescale.Unit(), fiscalOffset);
			var end = period.GetDate(lastValue.Position, timescale.Unit(), fiscalOffset);

			return new Period(start.Value, end.Value, timescale.Unit())
				.ConvertTo(timeUnit)
				.ShiftMonths(-fiscalOffset)
				.Intersect(contrainingPeriod.ConvertTo(timeUnit));
		}

		/// <summary>
		/// Fiscal shift first, then unit conversion, so that frames line up with fiscal years.
		/// </summary>
		private TimePeriod ToTimescaled(TimePeriod period, int fiscalOffset, TimeUnit timescale) {
			return period.Shift(fiscalOffset).ConvertTo(timescale);
		}

		/// <summary>
		/// Each end date becomes a frame in the given date type.
		/// </summary>
		private TimePeriod ConvertFrom(Period source, TimeUnit dateType) {
			var start = new TimeFrame(source.StartDate, dateType);
			var end = new TimeFrame(source.EndDate, dateType);

			return new TimePeriod(dateType, start, end);
		}

		private Period ConvertFrom(TimePeriod source) {
			var start = source.Start.Value.Value;
			var end = source.End.Value.Value;
			return new Period(start, end, source.Unit);
		}

		/// <summary>
		/// Pairs each value with consecutive frames counted from start.
		/// </summary>
		private IEnumerable<KeyValuePair<TimeFrame, double>> ToPeriods(double[] values, TimeFrame start) {
			for (int i = 0; i < values.Length; ++i) {
				yield return ToPeriod(start + i, values[i]);
			}
		}

		private KeyValuePair<TimeFrame, double> ToPeriod(TimeFrame key, double value) {
			return new KeyValuePair<TimeFrame, double>(key, value);
		}

		/// <summary>
		/// Month-based or missing task periods already hold the offset in timescale units.
		/// Otherwise the estimate's calendar start is compared with the task start in years or
		/// months. Example: a task from Mar 10 2024 and an estimate from Jun 1 2024 on a monthly
		/// timescale give 0*12+6-3 = 3.
		/// </summary>
		private int GetOffset(Duration duration, Period taskPeriod, Data.Proposal.Timescale timescale) {
			if (taskPeriod == null || taskPeriod.DateType == TimeUnit.Month) {
				return (int)duration.Offset;
			}

			var durationConverter = new DurationConverterService();
			var calendarPeriod = durationConverter.ConvertFrom(duration, taskPeriod);

			if (timescale != Data.Proposal.Timescale.Month) {
				return calendarPeriod.StartDate.Year - taskPeriod.StartDate.Year;
			} else {
				return ((calendarPeriod.StartDate.Year - taskPeriod.StartDate.Year) * 12) + calendarPeriod.StartDate.Month - taskPeriod.StartDate.Month;
			}
		}

		/// <summary>
		/// Holds shifted dates that may be inverted, before AdjustEnd, Constrain or a one-unit
		/// period turns them into a valid Period.
		/// </summary>
		private class RawFlexShiftDates {
			public RawFlexShiftDates(DateTime startDate, DateTime endDate, TimeUnit dateType) {
				StartDate = startDate;
				EndDate = endDate;
				DateType = dateType;
			}

			public DateTime StartDate {
				get;
			}

			public DateTime EndDate {
				get;
			}

			public TimeUnit DateType {
				get;
			}
		}
	}
}
