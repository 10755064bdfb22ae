/*
 * Collects the parts of a full proposal import one call at a time and assembles them into a single
 * ImportFullProposalDTO. Repeatable items (accounting calendars, burden pools, curves, custom
 * field definitions and values, destinations, PBS entries, rate bands, resources, resource field
 * values) go into caches. Each of their Add calls passes a key plus a lambda that fills in the DTO
 * handed to it. Aliases, estimates, discrete estimates, tasks and travels go into collections that
 * take only the lambda. The five proposal-level sections are single DTO fields that their Add
 * methods overwrite. Callers make the Add calls first, then call GetDTO, which reads every cache
 * and collection through ExtractAll and attaches the section objects.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DTO = VALNOTEC.BELROTIX.PP9WebAPI.Import.DTOs;


namespace VALNOTEC.BELROTIX.PP9WebAPI.Import.Model.ImportFullProposal
{
    /// <summary>
    /// All state lives in the private fields at the end of the class. The Add methods write into
    /// it, and GetDTO is the only public way to read the cached and collected items back.
    /// </summary>
    public sealed class ImportFullDataStorage
    {
        /// <summary>
        /// Passes the name to the calendar cache as the key and lets the lambda copy name,
        /// description and the hour list onto the DTO it receives. The empty-name check sits inside
        /// that lambda, so it throws only when the cache runs the initializer. The hours list is
        /// assigned by reference and is not checked for null.
        /// </summary>
        public DTO.AccountingCalendarDTO AddAccountingCalendar(string name, string description, List<Tuple<DateTime, double>> hours)
        {
            return accountingCalendarCache.Add(name, (dto) =>
            {
                if (string.IsNullOrEmpty(name))
                    throw new ArgumentNullException(nameof(name));
                dto.Name = name;
                dto.Description = description;
                dto.accountingHours = hours;
            });
        }
        /// <summary>
        /// Private like every other collection reader here, so calendars reach a caller only inside
        /// the result of GetDTO.
        /// </summary>
        private DTO.AccountingCalendarDTO[] GetAccountingCalendars()
        {
            return accountingCalendarCache.ExtractAll();
        }
        /// <summary>
        /// Stores one alias row linking a task, a PBS entry and a resource. Burden pool, rate band,
        /// fee, both custom-field arrays and the accounting calendar are optional and stored as
        /// given.
        /// </summary>
        public DTO.FullProposalAliasDTO AddAlias(Guid task, Guid pbs, Guid resource, string aliasName,byte resourceIdType, Guid? burdenPool = null, Guid? rateBand = null, double? fee = null, KeyValuePair<string, Guid>[] externalCustomFields = null, KeyValuePair<Guid, Guid>[] customFields = null, Guid? accountingCalendar = null)
        {
            // The three required ids are checked before the collection is touched, so a row with
            // an empty task, PBS or resource id is never added. aliasName and resourceIdType are
            // not validated.
            if (task == Guid.Empty)
                throw new ArgumentException(nameof(task));
            if (pbs == Guid.Empty)
                throw new ArgumentException(nameof(pbs));
            if (resource == Guid.Empty)
                throw new ArgumentException(nameof(resource));
            // Alias storage takes no key, only the initializer that copies every argument onto the
            // new DTO.
            return alias.Add((dto) =>
            {
                dto.Task = task;
                dto.PBS = pbs;
                dto.Resource = resource;
                dto.BurdenPool = burdenPool;
                dto.RateBand = rateBand;
                dto.Fee = fee;
                dto.ExternalCustomFields = externalCustomFields;
                dto.CustomFields = customFields;
                dto.AccountingCalendar = accountingCalendar;
                dto.AliasName = aliasName;
                dto.ResourceIdType = resourceIdType;

            });
        }

        private DTO.FullProposalAliasDTO[] GetAlias()
        {
            return alias.ExtractAll();
        }
        /// <summary>
        /// Same pattern as AddAccountingCalendar: name is the cache key, and the empty-name check
        /// only runs when the cache invokes the lambda.
        /// </summary>
        public DTO.BurdenPoolDTO AddBurdenPool(string name, string description)
        {
            return burdenPoolCache.Add(name, (dto) =>
            {
                if (string.IsNullOrEmpty(name))
                    throw new ArgumentNullException(nameof(name));
                dto.Name = name;
                dto.Description = description;
            });
        }
        /// <summary>
        /// Read only by GetDTO.
        /// </summary>
        private DTO.BurdenPoolDTO[] GetBurdenPools()
        {
            return burdenPoolCache.ExtractAll();
        }
        /// <summary>
        /// Unlike the name-keyed Add methods, all checks here run before the cache is called. A
        /// null or empty name or type, or a null weights array, therefore throws without the cache
        /// ever seeing the call.
        /// </summary>
        public DTO.CurveDTO AddCurve(string name, string description, string type, double[] weights)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException(nameof(name));
            if (string.IsNullOrEmpty(type))
                throw new ArgumentException(nameof(type));
            if (weights == null)
                throw new ArgumentNullException(nameof(weights));
            // The key combines name and type, so ("Ramp", "S") and ("Ramp", "Linear") are
            // different keys. The weights array is stored by reference.
            return curveCache.Add(new Tuple<string, string>(name, type), (dto) =>
            {
                dto.Name = name;
                dto.Description = description;
                dto.Type = type;
                dto.Weights = weights;
            });
        }
        private DTO.CurveDTO[] GetCurves()
        {
            return curveCache.ExtractAll();
        }
        /// <summary>
        /// Nothing is validated here, so a null or empty name is still passed to the cache as the
        /// key.
        /// </summary>
        public DTO.CustomResourceFieldDefinitionDTO AddCustomResourceFieldDefinition(string name, string sortOrder)
        {
            return customResourceFieldDefinitionCache.Add(name, (dto) =>
            {
                dto.Name = name;
                dto.SortOrder = sortOrder;
            });
        }
        private DTO.CustomResourceFieldDefinitionDTO[] GetCustomResourceFieldDefinitions()
        {
            return customResourceFieldDefinitionCache.ExtractAll();
        }
        /// <summary>
        /// The key pairs the definition id with the value text. For example, one definition with
        /// values "Red" and "Blue" yields two distinct keys. The definition id is not checked
        /// against Guid.Empty, and the description defaults to null.
        /// </summary>
        public DTO.CustomResourceFieldValueDTO AddCustomResourceFieldValue(Guid definition, string value, string description = null)
        {
            return customResourceFieldValueCache.Add(Tuple.Create(definition, value), (dto) =>
            {
                dto.Definition = definition;
                dto.Value = value;
                dto.Description = description;

            });
        }
        private DTO.CustomResourceFieldValueDTO[] GetCustomResourceFieldValues()
        {
            return customResourceFieldValueCache.ExtractAll();
        }

        /// <summary>
        /// The required flag and data type are only copied onto the DTO; no rule about them is
        /// enforced here.
        /// </summary>
        public DTO.CustomTaskFieldDefinitionDTO AddCustomTaskFieldDefinition(string name, string dataType, string sortOrder, bool required)
        {
            return customTaskFieldDefinitionCache.Add(name, (dto) =>
            {
                dto.Name = name;
                dto.DataType = dataType;
                dto.SortOrder = sortOrder;
                dto.Required = required;
            });
        }
        private DTO.CustomTaskFieldDefinitionDTO[] GetCustomTaskFieldDefinitions()
        {
            return customTaskFieldDefinitionCache.ExtractAll();
        }
        /// <summary>
        /// Mirrors AddCustomResourceFieldValue, keyed by definition id and value text, with no
        /// argument checks.
        /// </summary>
        public DTO.CustomTaskFieldValueDTO AddCustomTaskFieldValue(Guid definition, string value, string description = null)
        {
            return customTaskFieldValueCache.Add(Tuple.Create(definition, value), (dto) =>
            {
                dto.Definition = definition;
                dto.Value = value;
                dto.Description = description;

            });
        }
        private DTO.CustomTaskFieldValueDTO[] GetCustomTaskFieldValues()
        {
            return customTaskFieldValueCache.ExtractAll();
        }
        /// <summary>
        /// Name is the cache key. The empty-name check runs inside the initializer, as in the other
        /// name-keyed caches.
        /// </summary>
        public DTO.DestinationDTO AddDestination(string name, string description)
        {
            return destinationCache.Add(name, (dto) =>
            {
                if (string.IsNullOrEmpty(name))
                    throw new ArgumentNullException(nameof(name));
                dto.Name = name;
                dto.Description = description;
            });
        }
        private DTO.DestinationDTO[] GetDestinations()
        {
            return destinationCache.ExtractAll();
        }
        /// <summary>
        /// Unlike AddEstimate, no argument is checked here: empty ids, a null ownerType or a null
        /// values array are all stored. Each values pair is stored as given.
        /// </summary>
        public DTO.DiscreteEstimateDTO AddDiscreteEstimate(Guid pbs, Guid task, Guid owner, string ownerType, KeyValuePair<int, double>[] values, bool isEquivalentHeads, double? fee)
        {
            return discreteEstimates.Add( (dto) =>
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
        private DTO.DiscreteEstimateDTO[] GetDiscreteEstimates()
        {
            return discreteEstimates.ExtractAll();
        }
        /// <summary>
        /// Adds one estimate row after validating its ids and the method/curve combination.
        /// estimateType ends up in the DTO's OwnerType property.
        /// </summary>
        public DTO.EstimateDTO AddEstimate(Guid pbs, Guid task, Guid owner, string estimateType, Guid? curve, string method, double amount, int offset, int duration, bool isEquivalentHeads, double? fee)
        {
            if (pbs == Guid.Empty)
                throw new ArgumentException(nameof(pbs));
            if (task == Guid.Empty)
                throw new ArgumentException(nameof(task));
            if (owner == Guid.Empty)
                throw new ArgumentException(nameof(owner));
            // A null curve is allowed, but a curve that is present and equal to Guid.Empty is
            // rejected.
            if (curve.HasValue && curve.Value == Guid.Empty)
                throw new ArgumentException(nameof(curve));
            // This null check has to come before the two Equals calls below, which would otherwise
            // throw a NullReferenceException on a null method.
            if (string.IsNullOrEmpty(method))
                throw new ArgumentException(nameof(method));
            // The method "load" cannot be combined with a curve, compared case-insensitively. With
            // curve set and method "Load", this throws InvalidOperationException; with curve null
            // and method "Load", the call goes through.
            if (curve.HasValue&& method.Equals("load", StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException();
            // A method of "none" is rejected whether or not a curve is given, so "NONE" and "None"
            // fail too.
            if (method.Equals("none", StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException();
            return estimates.Add((dto) =>
            {
                dto.PBS = pbs;
                dto.Task = task;
                dto.Owner = owner;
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
        private DTO.EstimateDTO[] GetEstimates()
        {
            return estimates.ExtractAll();
        }
        /// <summary>
        /// Builds the final import object. The five section properties come from the single DTO
        /// fields, and every list-like property comes from its cache's or collection's ExtractAll.
        /// Sections never set by an Add call appear as the default-constructed DTOs created with
        /// the fields.
        /// </summary>
        public DTO.ImportFullProposalDTO GetDTO()
        {
            return new DTO.ImportFullProposalDTO()
            {
                ProposalInfo = GetProposalInfo(),
                ProposalGeneralInfo = GetProposalGeneral(),
                ProposalDefaults = GetProposalDefaults(),
                ProposalReportSettingsInfo = GetReportSettings(),
                ProposalTravelInfo = GetProposalTravelInfo(),
                PBS = GetPBS(),
                Alias = GetAlias(),
                Travels = GetTravels(),
                Tasks = GetTasks(),
                Estimates = GetEstimates(),
                DiscreteEstimates = GetDiscreteEstimates(),
                ResourceFieldValues = GetResourceFieldValues(),
                CustomTaskFieldDefinitions = GetCustomTaskFieldDefinitions(),
                CustomResourceFieldDefinitions = GetCustomResourceFieldDefinitions(),
                CustomResourceFieldValues = GetCustomResourceFieldValues(),
                CustomTaskFieldValues = GetCustomTaskFieldValues(),
                Resources = GetResources(),
                BurdenPools = GetBurdenPools(),
                RateBands = GetRateBands(),
                AccountingCalendars = GetAccountingCalendars(),
                Destinations = GetDestinations(),
                Curves = GetCurves()
            };
        }

        /// <summary>
        /// Only the name is passed as the cache key, and nothing is validated. Parent is an
        /// optional id, level defaults to 0, and the two attachment sequences are stored as given
        /// without being enumerated.
        /// </summary>
        public DTO.PBSDTO AddPBS(string name, string description = null, Guid? parent = null, byte level = 0, string sow = null, string boe = null, IEnumerable<DTO.PBSAttachmentDTO> sowAttachments = null, IEnumerable<DTO.PBSAttachmentDTO> boeAttachments = null)
        {
            return pbsCache.Add(name, (dto) =>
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
        /// <summary>
        /// Read only by GetDTO.
        /// </summary>
        private DTO.PBSDTO[] GetPBS()
        {
            return pbsCache.ExtractAll();
        }
        /// <summary>
        /// Overwrites every property of the single proposalDefaults DTO. A second call replaces all
        /// values from the first, and the method returns that field.
        /// </summary>
        public DTO.ProposalDefaultsDTO AddProposalDefaults(Guid id, string taskIdName, string taskSortOrder, string taskCustomFieldTextLink, string pbsSortOrder, string pbsName, string profitType, short defaultAccountHours, byte taskIdLength, byte proposalResourceDecimalPrecision, byte equivalentHeadDecimalPrecision)
        {
            proposalDefaults.Id = id;
            proposalDefaults.TaskIdName = taskIdName;
            proposalDefaults.TaskSortOrder = taskSortOrder;
            proposalDefaults.TaskCustomFieldTextLink = taskCustomFieldTextLink;
            proposalDefaults.PBSSortOrder = pbsSortOrder;
            proposalDefaults.PBSName = pbsName;
            // The profitType argument is stored in the FeeBase property.
            proposalDefaults.FeeBase = profitType;
            proposalDefaults.DefaultAccountHours = defaultAccountHours;
            proposalDefaults.TaskIdLength = taskIdLength;
            proposalDefaults.ProposalResourceDecimalPrecision = proposalResourceDecimalPrecision;
            proposalDefaults.EquivalentHeadDecimalPrecision = equivalentHeadDecimalPrecision;

            return proposalDefaults;
        }

        /// <summary>
        /// Public, unlike the collection readers, so the current defaults can be read before GetDTO
        /// is called.
        /// </summary>
        public DTO.ProposalDefaultsDTO GetProposalDefaults()
        {
            return proposalDefaults;
        }
        /// <summary>
        /// Overwrites the single general-info DTO field by field. Nullable profitFee and
        /// targetPrice are copied as given, and none of the byte settings are range-checked.
        /// </summary>
        public DTO.ProposalGeneralInfoDTO AddProposalGeneral(Guid id, string manager, string number, string customerRFQ, string businessUnit, string accountingCalendar, string contractType, double? profitFee, double? targetPrice, byte timescale, byte fiscalStartMonth, byte fiscalYearDefinition, byte dateType)
        {
            proposalGeneralInfo.Id = id;
            proposalGeneralInfo.Manager = manager;
            proposalGeneralInfo.Number = number;
            proposalGeneralInfo.CustomerRFQ = customerRFQ;
            proposalGeneralInfo.BusinessUnit = businessUnit;
            proposalGeneralInfo.AccountingCalendar = accountingCalendar;
            proposalGeneralInfo.TargetPrice = targetPrice;
            proposalGeneralInfo.ProfitFee = profitFee;
            proposalGeneralInfo.ContractType = contractType;
            proposalGeneralInfo.Timescale = timescale;
            proposalGeneralInfo.FiscalStartMonth = fiscalStartMonth;
            proposalGeneralInfo.FiscalYearDefinition = fiscalYearDefinition;
            proposalGeneralInfo.DateType = dateType;
            return proposalGeneralInfo;
        }

        /// <summary>
        /// Returns the general-info field that GetDTO also places in ProposalGeneralInfo.
        /// </summary>
        public DTO.ProposalGeneralInfoDTO GetProposalGeneral()
        {
            return proposalGeneralInfo;
        }

        /// <summary>
        /// Overwrites the single proposal-info DTO. Start, end and due dates are copied without any
        /// check on their order, and duration is not compared with the date range.
        /// </summary>
        public DTO.ProposalInfoDTO AddProposalInfo(Guid id, string name, string version, string description, int duration, DateTime startDate, DateTime endDate, DateTime dueDate, bool isLocked)
        {
            proposalInfo.Id = id;
            proposalInfo.Name = name;
            proposalInfo.Version = version;
            proposalInfo.Description = description;
            proposalInfo.Duration = duration;
            proposalInfo.StartDate = startDate;
            proposalInfo.EndDate = endDate;
            proposalInfo.DueDate = dueDate;
            proposalInfo.IsLocked = isLocked;
            return proposalInfo;
        }

        /// <summary>
        /// Returns the proposal-info field that GetDTO also places in ProposalInfo.
        /// </summary>
        public DTO.ProposalInfoDTO GetProposalInfo()
        {
            return proposalInfo;
        }

        /// <summary>
        /// Sets only the footer and headline array on the single report-settings DTO. The array is
        /// stored by reference and may be null.
        /// </summary>
        public DTO.ProposalReportSettingsDTO AddProposalReportSettings(string rptFooter, string[] headLines)
        {
            proposalReportSettingsInfo.ReportFooter = rptFooter;
            proposalReportSettingsInfo.HeadLines = headLines;
            return proposalReportSettingsInfo;
        }
        /// <summary>
        /// Returns the report-settings field that GetDTO also places in ProposalReportSettingsInfo.
        /// </summary>
        public DTO.ProposalReportSettingsDTO GetReportSettings()
        {
            return proposalReportSettingsInfo;
        }
        /// <summary>
        /// Overwrites the single travel-settings DTO. The three per-diem percentages and
        /// peoplePerCar are stored without range checks.
        /// </summary>
        public DTO.ProposalTravelInfoDTO AddProposalTravelInfo(Guid id, byte peoplePerCar, string miscQtyFormula, double perDiemSingleDayPercent, double perDiemFirstDayPercent, double perDiemLastDayPercent)
        {
            proposalTravelInfo.Id = id;
            proposalTravelInfo.PeoplePerCar = peoplePerCar;
            proposalTravelInfo.MiscQtyFormula = miscQtyFormula;
            proposalTravelInfo.PerDiemSingleDayPercent = perDiemSingleDayPercent;
            proposalTravelInfo.PerDiemFirstDayPercent = perDiemFirstDayPercent;
            proposalTravelInfo.PerDiemLastDayPercent = perDiemLastDayPercent;
            return proposalTravelInfo;
        }

        /// <summary>
        /// Returns the travel-settings field that GetDTO also places in ProposalTravelInfo.
        /// </summary>
        public DTO.ProposalTravelInfoDTO GetProposalTravelInfo()
        {
            return proposalTravelInfo;
        }
        /// <summary>
        /// Name is the cache key. The empty-name check runs inside the initializer; description and
        /// rateType are not checked.
        /// </summary>
        public DTO.RateBandDTO AddRateBand(string name, string description, string rateType)
        {
            return rateBandCache.Add(name, (dto) =>
            {
                if (string.IsNullOrEmpty(name))
                    throw new ArgumentNullException(nameof(name));
                dto.Name = name;
                dto.Description = description;
                dto.RateType = rateType;
            });
        }
        private DTO.RateBandDTO[] GetRateBands()
        {
            return rateBandCache.ExtractAll();
        }
        public DTO.ResourceDTO AddResource(string name, string description, string type, string @class, string rateType)
        {
            return resourceCache.Add(name, (dto) =>
            {
                if (string.IsNullOrEmpty(name))
                    throw new ArgumentNullException(nameof(name));
                if (string.IsNullOrEmpty(type))
                    throw new ArgumentNullException(nameof(type));
                if (string.IsNullOrEmpty(rateType))
                    throw new ArgumentNullException(nameof(rateType));
                dto.Name = name;
                dto.Description = description;
                dto.Type = type;
                dto.Class = @class;
                dto.RateType = rateType;
            });
        }
        /// <summary>
        /// Read only by GetDTO.
        /// </summary>
        private DTO.ResourceDTO[] GetResources()
        {
            return resourceCache.ExtractAll();
        }
        /// <summary>
        /// The key pairs two strings, the definition name and the value, in a different cache type
        /// from the Guid-based custom field values. Neither string is validated.
        /// </summary>
        public DTO.ResourceFieldValueDTO AddResourceFieldValue(string definition, string value)
        {
            return resourceFieldValueCache.Add(Tuple.Create(definition, value), (dto) =>
            {
                dto.Definition = definition;
                dto.Value = value;
            });
        }
        private DTO.ResourceFieldValueDTO[] GetResourceFieldValues()
        {
            return resourceFieldValueCache.ExtractAll();
        }
        /// <summary>
        /// Only the name is validated, and that happens before the collection is called, so an
        /// empty name never reaches it. The PBS id is not checked against Guid.Empty. boe and sow
        /// default to empty strings rather than null.
        /// </summary>
        public DTO.TaskDTO AddTask(Guid pbs, string name, string description, int offset, int duration, int quantity, string boe = "", string sow = "", double? fee = null, KeyValuePair<Guid, Guid>[] customTextFields = null, KeyValuePair<Guid, DateTime>[] customDateFields = null, IEnumerable<DTO.TaskAttachmentDTO> boeAttachments = null, IEnumerable<DTO.TaskAttachmentDTO> sowAttachments = null)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));
            // Tasks are stored without a key, so two calls with the same name add two entries to
            // the collection.
            return tasks.Add((dto) =>
            {
                dto.PBS = pbs;
                dto.Name = name;
                dto.Description = description;
                dto.Offset = offset;
                dto.Duration = duration;
                dto.Quantity = quantity;
                dto.BOE = boe;
                dto.SOW = sow;
                dto.Fee = fee;
                dto.CustomTextFields = customTextFields;
                dto.CustomDateFields = customDateFields;
                dto.BOEAttachments = boeAttachments;
                dto.SOWAttachments = sowAttachments;


            });
        }
        /// <summary>
        /// Read only by GetDTO.
        /// </summary>
        private DTO.TaskDTO[] GetTasks()
        {
            return tasks.ExtractAll();
        }
        /// <summary>
        /// Adds one travel row tied to a task, PBS entry, destination and resource, with its own
        /// expense array and optional fee, burden pool, rate band and custom fields.
        /// </summary>
        public DTO.FullProposalTravelDTO AddTravel(Guid task, Guid pbs, string name, Guid destination, Guid resource, string comment, short people, double days,
            DTO.FullProposalTravelExpenseDTO[] expenses,
            double? fee = null, Guid? burdenPool = null, Guid? rateBand = null,
            KeyValuePair<string, Guid>[] externalCustomFields = null, KeyValuePair<Guid, Guid>[] customFields = null)
        {
            if (task == Guid.Empty)
                throw new ArgumentException(nameof(task));
            if (pbs == Guid.Empty)
                throw new ArgumentException(nameof(pbs));
            // Only null is rejected here, so an empty name passes, unlike AddTask, which also
            // rejects empty names.
            if (name == null)
                throw new ArgumentNullException(nameof(name));
            if (destination == Guid.Empty)
                throw new ArgumentException(nameof(destination));
            if (resource == Guid.Empty)
                throw new ArgumentException(nameof(resource));
            // The expenses array is not checked and is stored as given, so a null array reaches
            // the DTO.
            return travels.Add((dto) =>
            {
                dto.Task = task;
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
                dto.Fee = fee;
                dto.Expenses = expenses;


            });
        }

        /// <summary>
        /// Read only by GetDTO.
        /// </summary>
        private DTO.FullProposalTravelDTO[] GetTravels()
        {
            return travels.ExtractAll();
        }

        /// <summary>
        /// Storage fields created with the instance. The DTOs prefix names the same namespace as
        /// the DTO alias, found through the enclosing namespace. Caches take a key with each Add;
        /// the alias, estimate, discrete-estimate, task and travel collections take only an
        /// initializer.
        /// </summary>
        private Core.StringKeyDataStorageCache<DTOs.AccountingCalendarDTO> accountingCalendarCache = new Core.StringKeyDataStorageCache<DTO.AccountingCalendarDTO>();
        private AliasDataStorageCollection alias = new AliasDataStorageCollection();
        private Core.StringKeyDataStorageCache<DTOs.BurdenPoolDTO> burdenPoolCache = new Core.StringKeyDataStorageCache<DTO.BurdenPoolDTO>();
        /// <summary>
        /// The curve cache is keyed by a pair of strings (name and type), unlike the single-string
        /// caches around it.
        /// </summary>
        private Core.TupleStringKeyDataStorageCache<DTOs.CurveDTO> curveCache = new Core.TupleStringKeyDataStorageCache<DTO.CurveDTO>();
        private Core.StringKeyDataStorageCache<DTOs.CustomResourceFieldDefinitionDTO> customResourceFieldDefinitionCache = new Core.StringKeyDataStorageCache<DTO.CustomResourceFieldDefinitionDTO>();
        /// <summary>
        /// The custom resource and task field value caches use keys that pair a Guid with a string.
        /// </summary>
        private Core.TupleKeyDataStorageCache<DTOs.CustomResourceFieldValueDTO> customResourceFieldValueCache = new Core.TupleKeyDataStorageCache<DTO.CustomResourceFieldValueDTO>();
        private Core.StringKeyDataStorageCache<DTOs.CustomTaskFieldDefinitionDTO> customTaskFieldDefinitionCache = new Core.StringKeyDataStorageCache<DTO.CustomTaskFieldDefinitionDTO>();
        private Core.TupleKeyDataStorageCache<DTOs.CustomTaskFieldValueDTO> customTaskFieldValueCache = new Core.TupleKeyDataStorageCache<DTO.CustomTaskFieldValueDTO>();
        private Core.StringKeyDataStorageCache<DTOs.DestinationDTO> destinationCache = new Core.StringKeyDataStorageCache<DTO.DestinationDTO>();
        private DiscreteEstimateDataStorageCollection discreteEstimates = new DiscreteEstimateDataStorageCollection();
        private EstimateDataStorageCollection estimates = new EstimateDataStorageCollection();
        private Core.StringKeyDataStorageCache<DTOs.PBSDTO> pbsCache = new Core.StringKeyDataStorageCache<DTO.PBSDTO>();
        /// <summary>
        /// The five section DTOs are created once here. Their Add methods assign properties on
        /// these fields, so GetDTO returns defaults for any section never set.
        /// </summary>
        private DTO.ProposalDefaultsDTO proposalDefaults = new DTO.ProposalDefaultsDTO();
        private DTO.ProposalGeneralInfoDTO proposalGeneralInfo = new DTO.ProposalGeneralInfoDTO();
        private DTO.ProposalInfoDTO proposalInfo = new DTO.ProposalInfoDTO();
        private DTO.ProposalReportSettingsDTO proposalReportSettingsInfo = new DTO.ProposalReportSettingsDTO();
        private DTO.ProposalTravelInfoDTO proposalTravelInfo = new DTO.ProposalTravelInfoDTO();
        private Core.StringKeyDataStorageCache<DTOs.RateBandDTO> rateBandCache = new Core.StringKeyDataStorageCache<DTO.RateBandDTO>();
        private Core.StringKeyDataStorageCache<DTOs.ResourceDTO> resourceCache = new Core.StringKeyDataStorageCache<DTO.ResourceDTO>();
        /// <summary>
        /// Resource field values use a string-pair key, unlike the Guid-based custom field value
        /// caches.
        /// </summary>
        private Core.TupleStringKeyDataStorageCache<DTOs.ResourceFieldValueDTO> resourceFieldValueCache = new Core.TupleStringKeyDataStorageCache<DTO.ResourceFieldValueDTO>();
        /// <summary>
        /// Tasks and travels share the keyless pattern of the alias and estimate collections.
        /// </summary>
        private TaskDataStorageCollection tasks = new TaskDataStorageCollection();
        private TravelDataStorageCollection travels = new TravelDataStorageCollection();
    }
}
