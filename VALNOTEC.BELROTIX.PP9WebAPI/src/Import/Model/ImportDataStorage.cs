/*
 * Collects the entities of one import in memory and turns them into a single ImportDTO. There is
 * one store per entity type. Each public Add method checks its arguments, then passes its store an
 * initializer callback that copies the arguments onto the DTO, and returns whatever the store's
 * Add returns. PBS nodes, calendars, resources, burden pools, rate bands and destinations go into
 * caches keyed by a string. Curves and custom field values go into caches keyed by a tuple, and
 * aliases, travels, tasks and both kinds of estimate go into unkeyed collections. GetDTO reads
 * every store out into arrays once the adding is done.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.PP9WebAPI.Import.Core;
using VALNOTEC.BELROTIX.PP9WebAPI.Import.DTOs;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Import.Model
{
    public sealed class ImportDataStorage
    {
        /// <summary>
        /// Keyed caches receive a key with each Add, while the collection fields below receive only
        /// the initializer, so their entries carry no lookup key from this class.
        /// </summary>
        readonly StringKeyDataStorageCache<AccountingCalendarDTO> accountingCalendarCache = new StringKeyDataStorageCache<AccountingCalendarDTO>();
        readonly AliasDataStorageCollection alias = new AliasDataStorageCollection();
        readonly StringKeyDataStorageCache<BurdenPoolDTO> burdenPoolCache = new StringKeyDataStorageCache<BurdenPoolDTO>();
        readonly TupleStringKeyDataStorageCache<CurveDTO> curveCache = new TupleStringKeyDataStorageCache<CurveDTO>();
        readonly TupleKeyDataStorageCache<CustomResourceFieldValueDTO> customResourceFieldValueCache = new TupleKeyDataStorageCache<CustomResourceFieldValueDTO>();
        readonly TupleKeyDataStorageCache<CustomTaskFieldValueDTO> customTaskFieldValueCache = new TupleKeyDataStorageCache<CustomTaskFieldValueDTO>();
        readonly StringKeyDataStorageCache<DestinationDTO> destinationCache = new StringKeyDataStorageCache<DestinationDTO>();
        readonly DiscreteEstimateDataStorageCollection discreteEstimates = new DiscreteEstimateDataStorageCollection();
        readonly EstimateDataStorageCollection estimates = new EstimateDataStorageCollection();
        readonly StringKeyDataStorageCache<PBSDTO> pbsCache = new StringKeyDataStorageCache<PBSDTO>();
        readonly StringKeyDataStorageCache<RateBandDTO> rateBandCache = new StringKeyDataStorageCache<RateBandDTO>();
        readonly StringKeyDataStorageCache<ResourceDTO> resourceCache = new StringKeyDataStorageCache<ResourceDTO>();
        readonly TaskDataStorageCollection tasks = new TaskDataStorageCollection();
        readonly TravelDataStorageCollection travels = new TravelDataStorageCollection();

        /// <summary>
        /// Object initializers run in the order written, so the fourteen private getters are called
        /// top to bottom, each calling ExtractAll on its own store exactly once per GetDTO call.
        /// </summary>
        public ImportDTO GetDTO() => new ImportDTO
        {
            PBS = GetPBS(),
            Alias = GetAlias(),
            Travels = GetTravels(),
            Tasks = GetTasks(),
            Estimates = GetEstimates(),
            DiscreteEstimates = GetDiscreteEstimates(),
            CustomResourceFieldValues = GetCustomResourceFieldValues(),
            CustomTaskFieldValues = GetCustomTaskFieldValues(),
            Resources = GetResources(),
            BurdenPools = GetBurdenPools(),
            RateBands = GetRateBands(),
            AccountingCalendars = GetAccountingCalendars(),
            Destinations = GetDestinations(),
            Curves = GetCurves(),
        };

        /// <summary>
        /// The cache key is the name alone, so description, parent, level and the attachment lists
        /// are not part of it; this method performs no argument checks of its own.
        /// </summary>
        public PBSDTO AddPBS(string name, string description = null, Guid? parent = null, byte level = 0, string sow = null, string boe = null, IEnumerable<PBSAttachmentDTO> sowAttachments = null, IEnumerable<PBSAttachmentDTO> boeAttachments = null)
        {
            return pbsCache.Add(name, dto =>
            {
                dto.Name = name;
                dto.Description = description;
                dto.Parent = parent;
                dto.Level = level;
                dto.SOW = sow;
                dto.BOE = boe;
                dto.SOWAttachments = sowAttachments;
                dto.BOEAttachments = boeAttachments;
            });
        }

        PBSDTO[] GetPBS() => pbsCache.ExtractAll();

        /// <summary>
        /// The empty-name check sits inside the initializer callback, so it takes effect only when
        /// the cache calls that callback, not before the cache sees the key.
        /// </summary>
        public AccountingCalendarDTO AddAccountingCalendar(string name, string description, List<System.Tuple<DateTime, double>> hours)
        {
            return accountingCalendarCache.Add(name, dto =>
            {
                if (string.IsNullOrEmpty(name))
                {
                    throw new ArgumentNullException(nameof(name));
                }

                dto.Name = name;
                dto.Description = description;
                // The list of date and hours tuples is assigned as passed, so the DTO and the
                // caller hold the same list object.
                dto.accountingHours = hours;
            });
        }

        AccountingCalendarDTO[] GetAccountingCalendars() => accountingCalendarCache.ExtractAll();

        /// <summary>
        /// Both identifiers must be non-empty Guids and are checked before the collection is
        /// touched; the remaining Guid references are nullable and stored without checks.
        /// </summary>
        public AliasDTO AddAlias(Guid pbs, Guid resource, string resourceName, byte resourceIdType, Guid? burdenPool = null, Guid? rateBand = null, KeyValuePair<Guid, Guid>[] externalCustomFields = null, KeyValuePair<Guid, Guid>[] customFields = null, Guid? accountingCalendar = null)
        {
            if (pbs == Guid.Empty)
            {
                throw new ArgumentException(nameof(pbs));
            }

            if (resource == Guid.Empty)
            {
                throw new ArgumentException(nameof(resource));
            }

            return alias.Add(dto =>
            {
                dto.PBS = pbs;
                dto.Resource = resource;
                dto.BurdenPool = burdenPool;
                dto.RateBand = rateBand;
                dto.ExternalCustomFields = externalCustomFields;
                dto.CustomFields = customFields;
                dto.AccountingCalendar = accountingCalendar;
                dto.ResourceIdType = resourceIdType;
                // The resourceName argument ends up as AliasName, not as a resource name field.
                dto.AliasName = resourceName;
            });
        }

        AliasDTO[] GetAlias() => alias.ExtractAll();

        /// <summary>
        /// Only pbs, name, destination and resource are checked; a null name is rejected but an
        /// empty string passes, unlike AddTask, which rejects both.
        /// </summary>
        public TravelDTO AddTravel(Guid pbs, string name, Guid destination, Guid resource, string comment, short people, double days, TravelExpenseDTO[] expenses, double? fee = null, Guid? burdenPool = null, Guid? rateBand = null, KeyValuePair<Guid, Guid>[] externalCustomFields = null, KeyValuePair<Guid, Guid>[] customFields = null)
        {
            if (pbs == Guid.Empty)
            {
                throw new ArgumentException(nameof(pbs));
            }

            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            if (destination == Guid.Empty)
            {
                throw new ArgumentException(nameof(destination));
            }

            if (resource == Guid.Empty)
            {
                throw new ArgumentException(nameof(resource));
            }

            return travels.Add(dto =>
            {
                dto.PBS = pbs;
                dto.Name = name;
                dto.Destination = destination;
                dto.Resource = resource;
                dto.BurdenPool = burdenPool;
                dto.RateBand = rateBand;
                dto.ExternalCustomFields = externalCustomFields;
                dto.CustomFields = customFields;
                dto.Comment = comment;
                dto.People = people;
                dto.Days = days;
                // The expenses array is stored as given, so null is kept as null.
                dto.Expenses = expenses;
            });
        }

        TravelDTO[] GetTravels() => travels.ExtractAll();

        /// <summary>
        /// Only the name is checked here, and both null and empty throw ArgumentNullException; boe
        /// and sow default to empty strings rather than null.
        /// </summary>
        public TaskDTO AddTask(Guid pbs, string name, string description, int offset, int duration, int quantity, string boe = "", string sow = "", double? fee = null, KeyValuePair<Guid, Guid>[] customTextFields = null, KeyValuePair<Guid, DateTime>[] customDateFields = null, IEnumerable<TaskAttachmentDTO> boeAttachments = null, IEnumerable<TaskAttachmentDTO> sowAttachments = null)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }

            return tasks.Add(dto =>
            {
                dto.PBS = pbs;
                dto.Name = name;
                dto.Description = description;
                dto.Offset = offset;
                dto.Duration = duration;
                dto.BOE = boe;
                dto.SOW = sow;
                dto.Fee = fee;
                dto.Quantity = quantity;
                dto.CustomTextFields = customTextFields;
                dto.CustomDateFields = customDateFields;
                dto.BOEAttachments = boeAttachments;
                dto.SOWAttachments = sowAttachments;
            });
        }

        TaskDTO[] GetTasks() => tasks.ExtractAll();

        /// <summary>
        /// All checks run before the collection is reached, so a rejected call leaves the estimates
        /// store unchanged.
        /// </summary>
        public EstimateDTO AddEstimate(Guid pbs, Guid task, Guid owner, string estimateType, Guid? curve, string method, double amount, int offset, int duration, bool isEquivalentHeads, double? fee)
        {
            if (pbs == Guid.Empty)
            {
                throw new ArgumentException(nameof(pbs));
            }

            if (task == Guid.Empty)
            {
                throw new ArgumentException(nameof(task));
            }

            if (owner == Guid.Empty)
            {
                throw new ArgumentException(nameof(owner));
            }

            // A null curve is allowed, but a curve given as Guid.Empty is rejected as a separate
            // case.
            if (curve.HasValue && curve.Value == Guid.Empty)
            {
                throw new ArgumentException(nameof(curve));
            }

            if (string.IsNullOrEmpty(method))
            {
                throw new ArgumentException(nameof(method));
            }

            // Method names are compared ignoring case: method "LOAD" with any curve throws, while
            // "Load" with curve null passes this line.
            if (curve.HasValue && method.Equals("load", StringComparison.OrdinalIgnoreCase)) throw new InvalidOperationException();
            // Method "none" is rejected whether or not a curve is given, so for example "None"
            // with curve null also throws.
            if (method.Equals("none", StringComparison.OrdinalIgnoreCase)) throw new InvalidOperationException();

            return estimates.Add(dto =>
            {
                dto.PBS = pbs;
                dto.Task = task;
                dto.Owner = owner;
                // The estimateType argument is stored as OwnerType on the DTO.
                dto.OwnerType = estimateType;
                dto.Curve = curve;
                dto.Method = method;
                dto.Amount = amount;
                dto.Offset = offset;
                dto.Duration = duration;
                dto.IsEquivalentHeads = isEquivalentHeads;
                dto.Fee = fee;
            });
        }

        EstimateDTO[] GetEstimates() => estimates.ExtractAll();

        /// <summary>
        /// No argument checks are made; the values pairs, with an int key and a double value each,
        /// are stored as the caller passes them.
        /// </summary>
        public DiscreteEstimateDTO AddDiscreteEstimate(Guid pbs, Guid task, Guid owner, string ownerType, KeyValuePair<int, double>[] values, bool isEquivalentHeads, double? fee)
        {
            return discreteEstimates.Add(dto =>
            {
                dto.PBS = pbs;
                dto.Task = task;
                dto.Owner = owner;
                dto.OwnerType = ownerType;
                dto.Values = values;
                dto.IsEquivalentHeads = isEquivalentHeads;
                dto.Fee = fee;
            });
        }

        DiscreteEstimateDTO[] GetDiscreteEstimates() => discreteEstimates.ExtractAll();

        public CustomResourceFieldValueDTO AddCustomResourceFieldValue(Guid definition, string value, string description = null)
        {
            // The key is the pair of definition and value, so the description is not part of it;
            // for example (D, "Red") with two different descriptions yields the same key.
            return customResourceFieldValueCache.Add(Tuple.Create(definition, value), dto =>
            {
                dto.Definition = definition;
                dto.Value = value;
                dto.Description = description;
            });
        }

        CustomResourceFieldValueDTO[] GetCustomResourceFieldValues() => customResourceFieldValueCache.ExtractAll();

        public CustomTaskFieldValueDTO AddCustomTaskFieldValue(Guid definition, string value, string description = null)
        {
            // Uses the same key shape as the resource field values, but in a separate cache, so
            // the same definition and value pair can be added to both without the keys meeting.
            return customTaskFieldValueCache.Add(Tuple.Create(definition, value), dto =>
            {
                dto.Definition = definition;
                dto.Value = value;
                dto.Description = description;
            });
        }

        CustomTaskFieldValueDTO[] GetCustomTaskFieldValues() => customTaskFieldValueCache.ExtractAll();

        public ResourceDTO AddResource(string name, string description, string type, string @class, string rateType)
        {
            return resourceCache.Add(name, dto =>
            {
                // All three checks run inside the initializer callback, so they fire only when the
                // cache calls it, and name is checked first, then type, then rateType.
                if (string.IsNullOrEmpty(name))
                {
                    throw new ArgumentNullException(nameof(name));
                }

                if (string.IsNullOrEmpty(type))
                {
                    throw new ArgumentNullException(nameof(type));
                }

                if (string.IsNullOrEmpty(rateType))
                {
                    throw new ArgumentNullException(nameof(rateType));
                }

                dto.Name = name;
                dto.Description = description;
                dto.Type = type;
                dto.Class = @class;
                dto.RateType = rateType;
            });
        }

        ResourceDTO[] GetResources() => resourceCache.ExtractAll();

        /// <summary>
        /// Keyed by name, with the empty-name check inside the callback as for resources.
        /// </summary>
        public BurdenPoolDTO AddBurdenPool(string name, string description)
        {
            return burdenPoolCache.Add(name, dto =>
            {
                if (string.IsNullOrEmpty(name))
                {
                    throw new ArgumentNullException(nameof(name));
                }

                dto.Name = name;
                dto.Description = description;
            });
        }

        BurdenPoolDTO[] GetBurdenPools() => burdenPoolCache.ExtractAll();

        /// <summary>
        /// Only the name is checked; rateType may be null or empty here, unlike in AddResource.
        /// </summary>
        public RateBandDTO AddRateBand(string name, string description, string rateType)
        {
            return rateBandCache.Add(name, dto =>
            {
                if (string.IsNullOrEmpty(name))
                {
                    throw new ArgumentNullException(nameof(name));
                }

                dto.Name = name;
                dto.Description = description;
                dto.RateType = rateType;
            });
        }

        RateBandDTO[] GetRateBands() => rateBandCache.ExtractAll();

        /// <summary>
        /// Keyed by name, with the same in-callback empty-name check as burden pools.
        /// </summary>
        public DestinationDTO AddDestination(string name, string description)
        {
            return destinationCache.Add(name, dto =>
            {
                if (string.IsNullOrEmpty(name))
                {
                    throw new ArgumentNullException(nameof(name));
                }

                dto.Name = name;
                dto.Description = description;
            });
        }

        DestinationDTO[] GetDestinations() => destinationCache.ExtractAll();

        /// <summary>
        /// Unlike the other named entities, the checks here run before the cache is called, so bad
        /// input throws even when the cache never calls the initializer.
        /// </summary>
        public CurveDTO AddCurve(string name, string description, string type, double[] weights)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException(nameof(name));
            }

            if (string.IsNullOrEmpty(type))
            {
                throw new ArgumentException(nameof(type));
            }

            if (weights == null)
            {
                throw new ArgumentNullException(nameof(weights));
            }

            // The key combines name and type, so one name under two types gives two distinct keys:
            // ("S", "Front") differs from ("S", "Back").
            return curveCache.Add(Tuple.Create(name, type), dto =>
            {
                dto.Name = name;
                dto.Description = description;
                dto.Type = type;
                // The weights array is stored as given, so the DTO and the caller hold the same
                // array.
                dto.Weights = weights;
            });
        }

        CurveDTO[] GetCurves() => curveCache.ExtractAll();
    }

    /// <summary>
    /// These empty sealed subclasses fix DataStorageCollection to one DTO type each, which gives
    /// the fields above their Add and ExtractAll methods for that type.
    /// </summary>
    public sealed class AliasDataStorageCollection : DataStorageCollection<AliasDTO>
    {
    }

    public sealed class DiscreteEstimateDataStorageCollection : DataStorageCollection<DiscreteEstimateDTO>
    {
    }

    public sealed class EstimateDataStorageCollection : DataStorageCollection<EstimateDTO>
    {
    }

    public sealed class TaskDataStorageCollection : DataStorageCollection<TaskDTO>
    {
    }

    /// <summary>
    /// Travels, like the other collections, are added with no key and read back through ExtractAll
    /// in GetTravels.
    /// </summary>
    public sealed class TravelDataStorageCollection : DataStorageCollection<TravelDTO>
    {
    }
}
