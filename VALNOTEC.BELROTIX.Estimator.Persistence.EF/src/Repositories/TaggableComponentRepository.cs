/*
 * Reads and writes tag-based access components through an Entity Framework Core context, keeping
 * proposal, PBS and task components in three separate sets and turning rows into domain components
 * through snapshots. When a PBS or task component has no tags of its own, its effective tags come
 * from the nearest tagged PBS above it, found by following Container links, and failing that from
 * the proposal component. The master lookups, tag resolvers and access checks all apply this rule.
 * The queries that walk Container links first load every PBS component of the proposal, so those
 * links can be followed among tracked entities. Create, Update and Delete only add, change or
 * remove tracked entities, and no method here saves the context.
 */
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.EntityFrameworkCore;
    using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
    using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
    using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
    using Persistence.EF.DataModel;
    using Task = System.Threading.Tasks.Task;

    /// <summary>
    /// Every query and change goes through the Context supplied by BaseContextProvider, and the
    /// repository keeps no state of its own, so all entities it adds or edits belong to that shared
    /// context.
    /// </summary>
    public class TaggableComponentRepository : BaseContextProvider, ITaggableComponentRepository
    {
        public TaggableComponentRepository(EstimatorDatabaseContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Searches the set chosen by the component type and falls back to unsaved added entries;
        /// returns null when neither holds a row, which also happens for any type the lookup switch
        /// does not list.
        /// </summary>
        public async Task<TaggableComponent> FindBySourceAsync(EntityId source, ComponentType type)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            TaggableComponentSnapshot snapshot = await this.GetComponentSnapshot(source, type);

            if (snapshot == null)
            {
                return null;
            }

            return TaggableComponent.Factory.CreateFrom(snapshot);
        }

        /// <summary>
        /// Returns one component per matching row, so sources without a row are simply missing from
        /// the result. Unlike the single lookup, unsaved added entries are not consulted. An empty
        /// input returns early without running a query.
        /// </summary>
        public async Task<IEnumerable<TaggableComponent>> FindManyBySourceAsync(IEnumerable<EntityId> sources, ComponentType type)
        {
            if (sources == null)
            {
                throw new ArgumentNullException(nameof(sources));
            }

            if (sources.Count() == 0)
            {
                return Enumerable.Empty<TaggableComponent>();
            }

            IEnumerable<TaggableComponentSnapshot> snapshots = await this.GetComponentsSnapshot(sources, type);

            return snapshots.Select(snapshot => TaggableComponent.Factory.CreateFrom(snapshot)).ToList();
        }

        public async Task<IEnumerable<TaggableComponent>> FindAllByProposalAsync(EntityId proposalId)
        {
            // Loads the proposal's own component and all PBS components of the proposal with their
            // tasks; tasks are taken from these rows, so a task is returned only if its PBS has a component.
            var proposalDto = await this.Context.ProposalTaggableComponentSet
               .Include(p => p.Proposal)
               .Include(p => p.Tags)
               .SingleOrDefaultAsync(p => p.SourceId == proposalId.Value);

            // Filters on the proposal component's SourceId, so each PBS row comes back with its
            // tasks and its parent proposal component in one query.
            var pbsesDtos = await this.Context.PBSTaggableComponentSet
               .Include(p => p.Tags)
               .Include(p => p.TaskTaggables).ThenInclude(t => t.Tags)
               .Include(p => p.ProposalComponent).ThenInclude(pc => pc.Proposal)
               .Include(p => p.ProposalComponent).ThenInclude(pc => pc.Tags)
               .Where(p => p.ProposalComponent.SourceId == proposalId.Value)
               .ToListAsync();

            // Select is deferred; the factory runs only when the final ToList enumerates the
            // concatenation.
            var pbses = pbsesDtos.Select(pbsDto => TaggableComponent.Factory.CreateFrom(DataHelper.GetSnapshot(pbsDto)));

            var tasksDtos = pbsesDtos.SelectMany(p => p.TaskTaggables);

            var tasks = tasksDtos.Select(taskDto => TaggableComponent.Factory.CreateFrom(DataHelper.GetSnapshot(taskDto)));

            // A missing proposal component yields an empty sequence rather than null, so the PBS
            // and task components are still returned.
            var proposal = proposalDto == null ? Enumerable.Empty<TaggableComponent>() : new[] { TaggableComponent.Factory.CreateFrom(DataHelper.GetSnapshot(proposalDto)) };

            // Result order: the proposal component first (when present), then the PBS components,
            // then their tasks grouped PBS by PBS in the order the rows were loaded.
            return proposal.Concat(pbses).Concat(tasks).ToList();
        }

        /// <summary>
        /// Returns true as soon as a proposal component row exists for the source id; it does not
        /// check whether that row holds any tag rows.
        /// </summary>
        public async Task<bool> HasTagsAsync(EntityId proposal)
        {
            return await this.Context.ProposalTaggableComponentSet.AnyAsync(p => p.SourceId == proposal.Value);
        }

        /// <summary>
        /// Loads the proposal component together with the PBS and task components linked directly
        /// to it, each with its tags, then builds the structure from that single graph.
        /// </summary>
        public async Task<ComponentStructure> GetProposalStructureAsync(EntityId source)
        {
            ProposalTaggableComponentData proposalDto = await this.Context.ProposalTaggableComponentSet
                .Include(p => p.Proposal)
                .Include(p => p.PBSTaggables).ThenInclude(pbs => pbs.Tags)
                .Include(p => p.TaskTaggables).ThenInclude(t => t.Tags)
                .Include(p => p.Tags)
                .SingleOrDefaultAsync(p => p.SourceId == source.Value);

            return this.BuildStructure(proposalDto);
        }

        /// <summary>
        /// Loads every PBS component of the proposal, not only the requested one, so the Container
        /// and Contained links used by GetMaster and BuildStructure can be resolved among tracked
        /// entities. The match by source is then done in memory, and SingleOrDefault throws if two
        /// rows share that source.
        /// </summary>
        public async Task<ComponentStructure> GetPBSStructureAsync(EntityId proposalId, EntityId source)
        {
            PBSTaggableComponentData taggable = (await this.Context.PBSTaggableComponentSet
                .Include(p => p.Tags)
                .Include(p => p.TaskTaggables).ThenInclude(t => t.Tags)
                .Include(p => p.ProposalComponent).ThenInclude(p => p.Tags)
                .Include(p => p.ProposalComponent).ThenInclude(pc => pc.Proposal)
                .Where(p => p.ProposalComponent.SourceId == proposalId.Value)
                .ToListAsync())
                .SingleOrDefault(p => p.SourceId == source.Value);

            // The master is the nearest tagged PBS above this one, ignoring the PBS's own tags, or
            // else the proposal component.
            TaggableComponent master = this.GetMaster(taggable);

            return this.BuildStructure(taggable, master);
        }

        /// <summary>
        /// Uses the same full load of the proposal's PBS components, then finds the task by
        /// flattening the tasks of all of them and matching its source id.
        /// </summary>
        public async Task<ComponentStructure> GetTaskStructureAsync(EntityId proposalId, EntityId source)
        {
            TaskTaggableComponentData taggable = (await this.Context.PBSTaggableComponentSet
                .Include(p => p.Tags)
                .Include(p => p.TaskTaggables).ThenInclude(t => t.Tags)
                .Include(p => p.ProposalComponent).ThenInclude(p => p.Tags)
                .Include(p => p.ProposalComponent).ThenInclude(pc => pc.Proposal)
                .Where(p => p.ProposalComponent.SourceId == proposalId.Value)
                .ToListAsync())
                .SelectMany(p => p.TaskTaggables)
                .SingleOrDefault(t => t.SourceId == source.Value);

            // The task overload of GetMaster starts at the task's own PBS, so that PBS's tags
            // count as the master when it has any.
            TaggableComponent master = this.GetMaster(taggable);

            return this.BuildStructure(taggable, master);
        }

        /// <summary>
        /// Returns the component whose tags a PBS inherits: its nearest tagged ancestor PBS or the
        /// proposal component. The PBS's own tags are never used here.
        /// </summary>
        public async Task<TaggableComponent> GetPBSMaster(EntityId proposalId, EntityId pbs)
        {
            PBSTaggableComponentData dto = (await this.Context.PBSTaggableComponentSet
                .Include(p => p.Tags)
                .Include(p => p.ProposalComponent).ThenInclude(p => p.Tags)
                .Include(p => p.ProposalComponent).ThenInclude(pc => pc.Proposal)
                .Where(p => p.ProposalComponent.SourceId == proposalId.Value)
                .ToListAsync())
                .SingleOrDefault(p => p.SourceId == pbs.Value);

            // A PBS component added to the change tracker but not yet saved is not found by the
            // query, so it is taken from the added entries instead; this lets a master be found
            // for components created in the same unit of work.
            if (dto == null)
            {
                dto = this.Context.ChangeTracker.Entries<PBSTaggableComponentData>()
                    .SingleOrDefault(p => p.State == EntityState.Added && p.Entity.SourceId == pbs.Value)
                    ?.Entity;
            }
                    
            return this.GetMaster(dto);
        }

        /// <summary>
        /// Here taskPBS is the PBS holding the task. For example, if that PBS has no tags and its
        /// container has tag a, the container's component is returned.
        /// </summary>
        public async Task<TaggableComponent> GetTaskMaster(EntityId proposalId, EntityId taskPBS)
        {
            PBSTaggableComponentData dto = (await this.Context.PBSTaggableComponentSet
                .Include(p => p.Tags)
                .Include(p => p.ProposalComponent).ThenInclude(p => p.Tags)
                .Include(p => p.ProposalComponent).ThenInclude(c => c.Proposal)
                .Where(p => p.ProposalComponent.SourceId == proposalId.Value)
                .ToListAsync())
                .SingleOrDefault(t => t.SourceId == taskPBS.Value);

            // The PBS's own tags win here, unlike in GetPBSMaster, because a task inherits from
            // its own PBS first.
            if (dto.Tags.Any())
            {
                return TaggableComponent.Factory.CreateFrom(DataHelper.GetSnapshot(dto));
            }

            return this.GetMaster(dto);
        }

        /// <summary>
        /// Returns true only when the user shares at least one tag with the effective tags of every
        /// task being considered. An empty PBS or task selection means no filter on that level.
        /// </summary>
        public async Task<bool> HasAccessToAllTasks(EntityId proposalId, IEnumerable<EntityId> selectedPBS, IEnumerable<EntityId> selectedTasks, TaggableUser taggableUser)
        {
            var userTagIds = taggableUser.Tags.Select(t => t.Tag.Value).ToList();

            // The proposal component is found by source; its Id then scopes the PBS query below.
            ProposalTaggableComponentData proposalComponent = await this.Context.ProposalTaggableComponentSet
                .Include(p => p.Tags)
                .FirstOrDefaultAsync(p => p.SourceId == proposalId.Value);

            // Tag navigations are included all the way down to Tag for PBS, task and proposal
            // rows, so the check runs entirely in memory after this query.
            List<PBSTaggableComponentData> pbsTaggables = await this.Context.PBSTaggableComponentSet
                .Include(p => p.Tags).ThenInclude(t => t.Tag)
                .Include(p => p.TaskTaggables).ThenInclude(t => t.Tags).ThenInclude(t => t.Tag)
                .Include(p => p.ProposalComponent).ThenInclude(p => p.Tags).ThenInclude(p => p.Tag)
                .Where(p => p.ProposalComponentId == proposalComponent.Id)
                .ToListAsync();

            // The selections are materialised once, so the repeated Contains calls inside the
            // check loops run over lists rather than re-enumerating the inputs.
            var selectedPBSIds = selectedPBS.Select(p => p.Value).ToList();
            var selectedTasksIds = selectedTasks.Select(t => t.Value).ToList();

            if (this.UserHasFullTaskAccess(pbsTaggables, proposalComponent, selectedPBSIds, selectedTasksIds, userTagIds))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// One shared tag is enough, and only the proposal component's own tags count. For example,
        /// user tags {a, b} and proposal tags {b, c} give true; a proposal component with no tags
        /// gives false.
        /// </summary>
        public async Task<bool> HasFullProposalAccess(EntityId proposalId, TaggableUser taggableUser)
        {
            List<Guid> userTags = taggableUser.Tags.Select(t => t.Tag.Value).ToList();

            var proposalComponent = await this.Context.ProposalTaggableComponentSet
                .Include(p => p.Tags)
                .FirstOrDefaultAsync(p => p.SourceId == proposalId.Value);

            return proposalComponent.Tags.Any(t => userTags.Contains(t.TagId));
        }

        /// <summary>
        /// Pairs each requested proposal id with the tag ids of its proposal component. Because the
        /// join is an inner join, proposals without a component row are absent from the result.
        /// Empty input returns an empty array without querying.
        /// </summary>
        public async Task<IEnumerable<KeyValuePair<EntityId, TagInfo[]>>> ResolveProposalTagsAsync(IEnumerable<EntityId> entities)
        {
            if (!entities.Any())
            {
                return new KeyValuePair<EntityId, TagInfo[]>[0];
            }

            // A list of Guid values lets EF Core translate the Contains filter into an SQL IN
            // clause.
            List<Guid> filter = entities.Select(e => e.Value).ToList();

            var data = await this.Context.ProposalSet
                .Include(p => p.ProposalTaggableComponent).ThenInclude(pt => pt.Tags)
                .Join(
                    this.Context.ProposalTaggableComponentSet,
                    proposal => proposal.Id,
                    taggable => taggable.SourceId,
                    (proposal, taggable) => new
                    {
                        taggable.Id,
                        Source = taggable.SourceId,
                        taggable.Tags
                    })
                .Where(p => filter.Contains(p.Source))
                .ToArrayAsync();

            // The key is the proposal id (the component's source), and each tag id is wrapped in a
            // TagInfo.
            return data.Select(t => new KeyValuePair<EntityId, TagInfo[]>((EntityId)t.Source, t.Tags.Select(tg => new TagInfo(new EntityId(tg.TagId))).ToArray())).ToArray();
        }

        /// <summary>
        /// Returns the distinct union of the tasks' own tag ids, adding the tags inherited from the
        /// master when any loaded task component has none. All tasks must belong to one PBS,
        /// because the master is resolved only once, from the first task.
        /// </summary>
        public virtual async Task<IEnumerable<EntityId>> ResolveTasksTagsAsync(IEnumerable<Domain.ProposalManagement.Model.Task> entities)
        {
            if (!entities.Any())
            {
                return Enumerable.Empty<EntityId>();
            }

            // Tasks that point at more than one distinct PBS value are rejected before any query
            // runs.
            if (entities.Select(t => t.ProposalBreakdownStructure).Distinct().Count() > 1)
            {
                throw new InvalidOperationException("Invalid PBS");
            }

            EntityId[] masterTags = new EntityId[0];
            var tasks = entities.Select(t => t.Id.Value).ToArray();
            var data = await this.Context.TaskTaggableComponentSet
                .Include(t => t.Tags)
                .Where(t => tasks.Contains(t.SourceId))
                .Select(t => t)
                .ToArrayAsync();

            // This is the union of every task's own tags, with duplicate tag ids collapsed.
            EntityId[] tags = data.SelectMany(t => t.Tags).Select(t => new EntityId(t.TagId)).Distinct().ToArray();

            // Only loaded rows with an empty tag list trigger the fallback; a task with no
            // component row is not in data at all. Example: T1 has {a}, T2 has none, and the
            // master has {b}, so the result is b, a.
            if (data.Any(t => !t.Tags.Any()))
            {
                // take the pbs tags
                var task = entities.First();
                // The single-PBS check above guarantees that the first task's proposal and PBS
                // describe every task.
                var pbs = await this.GetTaskMaster(task.Proposal, task.ProposalBreakdownStructure);

                masterTags = pbs.Tags.Select(t => t.Tag).ToArray();
            }

            // Master tags come first, then the task tags; Distinct removes any tag id present in
            // both.
            return masterTags.Concat(tags).Distinct().ToArray();
        }

        /// <summary>
        /// Returns, for each task id that has a component row, either the task's own tags or the
        /// inherited master tags. Ids without a row are dropped by the inner join. Empty input
        /// returns an empty array without querying.
        /// </summary>
        public async Task<IEnumerable<KeyValuePair<EntityId, TagInfo[]>>> ResolveTasksTagsAsync(IEnumerable<EntityId> entities)
        {
            if (!entities.Any())
            {
                return new KeyValuePair<EntityId, TagInfo[]>[0];
            }

            TagInfo[] masterTags = new TagInfo[0];
            var tasks = entities.Select(t => t.Value).ToArray();
            var data = await this.Context.TaskSet
                .Include(t => t.ProposalBreakdownStructure)
                .Include(t => t.TaskTaggableComponent).ThenInclude(tg => tg.Tags)
                .Join(
                    this.Context.TaskTaggableComponentSet,
                    task => task.Id,
                    taggable => taggable.SourceId,
                    (task, taggable) => new
                    {
                        taggable.Id,
                        Source = taggable.SourceId,
                        taggable.Tags,
                        PBS = task.ProposalBreakdownStructureId,
                        Proposal = task.ProposalBreakdownStructure.ProposalDataId
                    })
                .Where(t => tasks.Contains(t.Source))
                .ToArrayAsync();

            // The check runs on the joined rows, so ids without a component row do not count
            // towards the PBS limit.
            if (data.Select(t => t.PBS).Distinct().Count() > 1)
            {
                throw new InvalidOperationException("Tasks must be from same PBS");
            }

            // The master is resolved once from the first row and shared by every untagged task in
            // the batch.
            if (data.Any(t => !t.Tags.Any()))
            {
                // get from master
                var first = data.First();
                // The Guid values from the join are turned into EntityId through explicit casts.
                var pbs = await this.GetTaskMaster((EntityId)first.Proposal, (EntityId)first.PBS);

                masterTags = pbs.Tags.Select(t => new TagInfo(new EntityId((Guid)t.Tag))).ToArray();
            }

            var result = new List<KeyValuePair<EntityId, TagInfo[]>>();

            foreach (var item in data)
            {
                // This array is built for every item but is used only when the task has tags of
                // its own.
                TagInfo[] tags = item.Tags.Select(t => new TagInfo(new EntityId(t.TagId))).ToArray();

                if (item.Tags.Any())
                {
                    result.Add(new KeyValuePair<EntityId, TagInfo[]>((EntityId)item.Source, tags));
                }
                else
                {
                    // Every untagged task receives the same masterTags array instance.
                    result.Add(new KeyValuePair<EntityId, TagInfo[]>((EntityId)item.Source, masterTags));
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the PBS source paired with its own tags or, when it has none, the tags of its
        /// master.
        /// </summary>
        public async Task<KeyValuePair<EntityId, Domain.AccessTags.Model.TagInfo[]>> ResolvePBSTagsAsync(EntityId pbs)
        {
            if (pbs == null)
            {
                throw new ArgumentNullException(nameof(pbs));
            }

            var data = await this.Context.ProposalBreakdownStructureSet
                .Include(p => p.PBSTaggableComponent).ThenInclude(pt => pt.Tags)
                .Join(
                    this.Context.PBSTaggableComponentSet,
                    structure => structure.Id,
                    taggable => taggable.SourceId,
                    (structure, taggable) => new
                    {
                        taggable.Id,
                        Source = taggable.SourceId,
                        taggable.Tags,
                        Parent = structure.ParentId,
                        Proposal = structure.ProposalDataId
                    })
                .Where(t => t.Source == pbs.Value)
                .FirstOrDefaultAsync();

            // When no PBS joined to its component matches, this is the default pair, whose Key and
            // Value are both null, so callers must check for that.
            if (data == null)
            {
                return new KeyValuePair<EntityId, TagInfo[]>();
            }

            // The PBS's own tags take precedence and are not merged with the master's tags.
            if (data.Tags.Any())
            {
                return new KeyValuePair<EntityId, TagInfo[]>((EntityId)data.Source, data.Tags.Select(t => new TagInfo(new EntityId(t.TagId))).ToArray());
            }

            // load from master
            TaggableComponent master = await this.GetPBSMaster((EntityId)data.Proposal, (EntityId)data.Source);

            // GetPBSMaster supplies the nearest tagged ancestor PBS or the proposal component.
            return new KeyValuePair<EntityId, TagInfo[]>((EntityId)data.Source, master.Tags.Select(m => new TagInfo(new EntityId((Guid)m.Tag))).ToArray());
        }

        /// <summary>
        /// Applies the same own-tags-or-master rule but returns only tag ids, locating the
        /// component by pbs.Id.
        /// </summary>
        public virtual async Task<IEnumerable<EntityId>> ResolvePBSTagsAsync(ProposalBreakdownStructure pbs)
        {
            if (pbs == null)
            {
                throw new ArgumentNullException(nameof(pbs));
            }

            var data = await this.Context.PBSTaggableComponentSet
                .Include(t => t.Tags)
                .Where(t => t.SourceId == pbs.Id.Value)
                .Select(t => t)
                .FirstOrDefaultAsync();

            // A component row must exist for this PBS, because its Tags are read directly.
            var tags = data.Tags.Select(t => new EntityId(t.TagId)).ToArray();

            if (tags.Any())
            {
                return tags;
            }

            // load from master
            var master = await this.GetPBSMaster(pbs.Proposal, pbs.Id);
            // At this point tags is empty, so the result equals the master's tag ids with
            // duplicates removed.
            var masterTags = master.Tags.Select(m => m.Tag).ToArray();
            var r = masterTags.Concat(tags).Distinct().ToArray();

            return r;
        }

        /// <summary>
        /// Converts the component to its data row and adds it to the set matching its type; the row
        /// is only tracked until the context is saved.
        /// </summary>
        public virtual void Create(TaggableComponent component)
        {
            if (component == null)
            {
                throw new ArgumentNullException(nameof(component));
            }

            // Template components are stored with proposal components, so every branch that sorts by
            // type treats ProposalTemplate like Proposal.
            if (component.Type == ComponentType.Proposal || component.Type == ComponentType.ProposalTemplate)
            {
                this.Context.ProposalTaggableComponentSet.Add(DataHelper.GetProposalComponentData(component.GetSnapshot()));
            }
            else if (component.Type == ComponentType.PBS)
            {
                this.Context.PBSTaggableComponentSet.Add(DataHelper.GetPBSComponentData(component.GetSnapshot()));
            }
            else
            {
                // Any type other than Proposal, ProposalTemplate or PBS is stored as a task component.
                this.Context.TaskTaggableComponentSet.Add(DataHelper.GetTaskComponentData(component.GetSnapshot()));
            }
        }

        /// <summary>
        /// Sorts the components into the three sets the way Create does, except that only the Task
        /// type goes to the task set, so a component of any other type is not added. The input is
        /// enumerated four times: once by Count and once by each filter.
        /// </summary>
        public virtual void CreateBatch(IEnumerable<TaggableComponent> components)
        {
            if (components == null)
            {
                throw new ArgumentNullException(nameof(components));
            }

            if (components.Count() == 0)
            {
                return;
            }

            // The projection is deferred; AddRange enumerates it and creates the data rows at that
            // point.
            var proposalComponents = components.Where(c => c.Type == ComponentType.Proposal || c.Type == ComponentType.ProposalTemplate).Select(c => DataHelper.GetProposalComponentData(c.GetSnapshot()));

            this.Context.ProposalTaggableComponentSet.AddRange(proposalComponents);

            var pbsComponents = components.Where(c => c.Type == ComponentType.PBS).Select(c => DataHelper.GetPBSComponentData(c.GetSnapshot()));

            this.Context.PBSTaggableComponentSet.AddRange(pbsComponents);

            var taskComponents = components.Where(c => c.Type == ComponentType.Task).Select(c => DataHelper.GetTaskComponentData(c.GetSnapshot()));

            this.Context.TaskTaggableComponentSet.AddRange(taskComponents);
        }

        /// <summary>
        /// Routes by type the same way Create does: every type other than Proposal,
        /// ProposalTemplate or PBS is updated as a task component.
        /// </summary>
        public virtual void Update(TaggableComponent component)
        {
            if (component == null)
            {
                throw new ArgumentNullException(nameof(component));
            }

            if (component.Type == ComponentType.Proposal || component.Type == ComponentType.ProposalTemplate)
            {
                this.UpdateProposalComponent(component);
            }
            else if (component.Type == ComponentType.PBS)
            {
                this.UpdatePBSComponent(component);
            }
            else
            {
                this.UpdateTaskComponent(component);
            }
        }

        /// <summary>
        /// Accepts only proposal or template components and removes that component along with every
        /// PBS and task component whose ProposalComponentId equals the component's Id (not its
        /// source id).
        /// </summary>
        public virtual void Delete(TaggableComponent proposalTaggableComponent)
        {
            if (proposalTaggableComponent.Type != ComponentType.Proposal && proposalTaggableComponent.Type != ComponentType.ProposalTemplate)
            {
                throw new InvalidOperationException();
            }
            
            // Single throws when no proposal component has this Id.
            ProposalTaggableComponentData proposalComponent = this.Context.ProposalTaggableComponentSet.Single(p => p.Id == proposalTaggableComponent.Id.Value);
            // These are queries only; RemoveRange enumerates them and loads the matching rows so
            // they can be marked as deleted.
            IQueryable<PBSTaggableComponentData> pbsComponents = this.Context.PBSTaggableComponentSet.Where(p => p.ProposalComponentId == proposalTaggableComponent.Id.Value);
            IQueryable<TaskTaggableComponentData> taskComponents = this.Context.TaskTaggableComponentSet.Where(t => t.ProposalComponentId == proposalTaggableComponent.Id.Value);

            this.Context.ProposalTaggableComponentSet.Remove(proposalComponent);
            this.Context.PBSTaggableComponentSet.RemoveRange(pbsComponents);
            this.Context.TaskTaggableComponentSet.RemoveRange(taskComponents);
        }

        /// <summary>
        /// Puts the proposal component in the first position, passes null as the second argument,
        /// and lists the directly linked PBS components followed by the task components as
        /// contained components.
        /// </summary>
        private ComponentStructure BuildStructure(ProposalTaggableComponentData dto)
        {
            TaggableComponent master = TaggableComponent.Factory.CreateFrom(DataHelper.GetSnapshot(dto));

            IEnumerable<TaggableComponent> pbsComponents = dto.PBSTaggables.Select(d => TaggableComponent.Factory.CreateFrom(DataHelper.GetSnapshot(d)));

            IEnumerable<TaggableComponent> taskComponents = dto.TaskTaggables.Select(d => TaggableComponent.Factory.CreateFrom(DataHelper.GetSnapshot(d)));

            return new ComponentStructure(master, null, pbsComponents.Concat(taskComponents).ToList());
        }

        /// <summary>
        /// The contained list holds every PBS nested under this one at any depth, each followed by
        /// its tasks, with this PBS's own tasks added at the end. Example: P contains Q, Q has task
        /// t2 and P has task t1, so the list is Q, t2, t1.
        /// </summary>
        private ComponentStructure BuildStructure(PBSTaggableComponentData dto, TaggableComponent master)
        {
            TaggableComponent pbsComponent = TaggableComponent.Factory.CreateFrom(DataHelper.GetSnapshot(dto));

            List<TaggableComponent> containedComponent = this.GetContainedComponents(dto.Contained).ToList();

            if (dto.TaskTaggables.Any())
            {
                foreach (var task in dto.TaskTaggables)
                {
                    containedComponent.Add(TaggableComponent.Factory.CreateFrom(DataHelper.GetSnapshot(task)));
                }
            }

            return new ComponentStructure(pbsComponent, master, containedComponent);
        }

        /// <summary>
        /// A task component contains nothing, so its contained list is empty.
        /// </summary>
        private ComponentStructure BuildStructure(TaskTaggableComponentData dto, TaggableComponent master)
        {
            TaggableComponent taskComponent = TaggableComponent.Factory.CreateFrom(DataHelper.GetSnapshot(dto));

            return new ComponentStructure(taskComponent, master, Enumerable.Empty<TaggableComponent>());
        }

        /// <summary>
        /// Starts from the container, so the PBS's own tags are ignored, and returns the first
        /// ancestor whose Tags are non-empty, treating null Tags as empty. Example: P sits in Q,
        /// which sits in R; Q has no tags and R has {a}, so R is returned. If no ancestor is
        /// tagged, the proposal component captured before the loop is used.
        /// </summary>
        private TaggableComponent GetMaster(PBSTaggableComponentData dto)
        {
            ProposalTaggableComponentData master = dto.ProposalComponent;

            while (dto.ContainerId.HasValue)
            {
                dto = dto.Container;

                if (dto.Tags == null || !dto.Tags.Any())
                {
                    continue;
                }

                return TaggableComponent.Factory.CreateFrom(DataHelper.GetSnapshot(dto));
            }

            return TaggableComponent.Factory.CreateFrom(DataHelper.GetSnapshot(master));
        }

        /// <summary>
        /// Starts at the task's own PBS and walks up through its containers, returning the first
        /// one with tags, or else the task's proposal component. It needs the Container navigation
        /// of the task and its PBS chain to be loaded.
        /// </summary>
        private TaggableComponent GetMaster(TaskTaggableComponentData dto)
        {
            PBSTaggableComponentData master = dto.Container;

            while (master.ContainerId.HasValue)
            {
                if (master.Tags.Any())
                {
                    return TaggableComponent.Factory.CreateFrom(DataHelper.GetSnapshot(master));
                }

                master = master.Container;
            }

            // The root PBS, which has no container, is tested here because the loop exits before
            // checking it.
            if (master.Tags.Any())
            {
                return TaggableComponent.Factory.CreateFrom(DataHelper.GetSnapshot(master));
            }
            else
            {
                return TaggableComponent.Factory.CreateFrom(DataHelper.GetSnapshot(dto.ProposalComponent));
            }
        }

        /// <summary>
        /// Walks depth-first: each PBS is added, then its tasks, then its nested PBS components by
        /// recursion. Null or empty input yields an empty sequence.
        /// </summary>
        private IEnumerable<TaggableComponent> GetContainedComponents(IEnumerable<PBSTaggableComponentData> pbsTaggables)
        {
            if (pbsTaggables == null || pbsTaggables.Count() == 0)
            {
                return Enumerable.Empty<TaggableComponent>();
            }

            List<TaggableComponent> components = new List<TaggableComponent>();

            foreach (var pbsDto in pbsTaggables)
            {
                components.Add(TaggableComponent.Factory.CreateFrom(DataHelper.GetSnapshot(pbsDto)));

                if (pbsDto.TaskTaggables.Any())
                {
                    components.AddRange(pbsDto.TaskTaggables.Select(t => TaggableComponent.Factory.CreateFrom(DataHelper.GetSnapshot(t))));
                }

                if (pbsDto.Contained != null && pbsDto.Contained.Any())
                {
                    components.AddRange(this.GetContainedComponents(pbsDto.Contained));
                }
            }

            return components;
        }

        /// <summary>
        /// Loads the tracked row by component Id (Single throws when none exists), removes the tag
        /// rows the snapshot no longer holds, then maps the snapshot onto the row.
        /// </summary>
        private void UpdateProposalComponent(TaggableComponent component)
        {
            if (component == null)
            {
                throw new ArgumentNullException(nameof(component));
            }

            var dto = this.Context.ProposalTaggableComponentSet.Single(t => t.Id == component.Id.Value);

            TaggableComponentSnapshot snapshot = component.GetSnapshot();

            if (dto.Tags != null)
            {
                this.RemoveDeletedComponentTags(dto.Tags, snapshot.Tags);
            }

            DataHelper.Map(dto, snapshot);
        }

        /// <summary>
        /// A tag row is removed when no snapshot tag has the same tag id. Example: the rows hold
        /// {a, b} and the snapshot holds {b, c}, so a is removed. RemoveRange enumerates the filter
        /// immediately, so removal is decided on the collection as it is before DataHelper.Map
        /// runs.
        /// </summary>
        private void RemoveDeletedComponentTags(ICollection<ProposalTagInfoData> tagInfos, IList<TagInfoSnapshot> tags)
        {
            var deletedTags = tagInfos.Where(t => !tags.Any(t2 => t2.Tag == t.TagId));
            this.Context.ProposalTagInfoSet.RemoveRange(deletedTags);
        }

        /// <summary>
        /// Follows the same steps as the proposal update, against the PBS set and its tag rows.
        /// </summary>
        private void UpdatePBSComponent(TaggableComponent component)
        {
            var dto = this.Context.PBSTaggableComponentSet.Single(t => t.Id == component.Id.Value);

            TaggableComponentSnapshot snapshot = component.GetSnapshot();

            if (dto.Tags != null)
            {
                this.RemoveDeletedComponentTags(dto.Tags, snapshot.Tags);
            }

            DataHelper.Map(dto, snapshot);
        }

        /// <summary>
        /// Applies the same matching rule as the proposal overload, removing from the PBS tag-info
        /// set.
        /// </summary>
        private void RemoveDeletedComponentTags(ICollection<PBSTagInfoData> tagInfos, IList<TagInfoSnapshot> tags)
        {
            var deletedTags = tagInfos.Where(t => !tags.Any(t2 => t2.Tag == t.TagId));
            this.Context.PBSTagInfoSet.RemoveRange(deletedTags);
        }

        /// <summary>
        /// Follows the same steps as the proposal update, against the task set and its tag rows.
        /// </summary>
        private void UpdateTaskComponent(TaggableComponent component)
        {
            var dto = this.Context.TaskTaggableComponentSet.Single(t => t.Id == component.Id.Value);

            TaggableComponentSnapshot snapshot = component.GetSnapshot();

            if (dto.Tags != null)
            {
                this.RemoveDeletedComponentTags(dto.Tags, snapshot.Tags);
            }

            DataHelper.Map(dto, snapshot);
        }

        /// <summary>
        /// Applies the same matching rule as the proposal overload, removing from the task tag-info
        /// set.
        /// </summary>
        private void RemoveDeletedComponentTags(ICollection<TaskTagInfoData> tagInfos, IList<TagInfoSnapshot> tags)
        {
            var deletedTags = tagInfos.Where(t => !tags.Any(t2 => t2.Tag == t.TagId));
            this.Context.TaskTagInfoSet.RemoveRange(deletedTags);
        }

        /// <summary>
        /// For each listed type, the database is queried first and then the added entries in the
        /// change tracker; Proposal and ProposalTemplate share the proposal branch. Any type the
        /// switch does not list leaves the snapshot null.
        /// </summary>
        private async Task<TaggableComponentSnapshot> GetComponentSnapshot(EntityId source, ComponentType type)
        {
            TaggableComponentSnapshot snapshot = null;

            switch (type)
            {
                case ComponentType.Proposal:
                case ComponentType.ProposalTemplate:
                    var proposalDto = await this.Context.ProposalTaggableComponentSet
                        .Include(t => t.Proposal)
                        .Include(t => t.Tags)
                        .FirstOrDefaultAsync(t => t.SourceId == source.Value);

                    // FirstOrDefault is used on the added entries, so several unsaved rows with
                    // the same source do not throw; the first one is taken.
                    if (proposalDto == null)
                    {
                        proposalDto = this.Context.ChangeTracker.Entries<ProposalTaggableComponentData>()
                            .FirstOrDefault(t => t.State == EntityState.Added && t.Entity.SourceId == source.Value)
                            ?.Entity;
                    }

                    if (proposalDto != null)
                    {
                        snapshot = DataHelper.GetSnapshot(proposalDto);
                    }

                    break;
                case ComponentType.PBS:
                    var pbsDto = await this.Context.PBSTaggableComponentSet
                        .Include(t => t.Tags)
                        .FirstOrDefaultAsync(t => t.SourceId == source.Value);

                    if (pbsDto == null)
                    {
                        pbsDto = this.Context.ChangeTracker.Entries<PBSTaggableComponentData>()
                            .FirstOrDefault(t => t.State == EntityState.Added && t.Entity.SourceId == source.Value)
                            ?.Entity;
                    }

                    if (pbsDto != null)
                    {
                        snapshot = DataHelper.GetSnapshot(pbsDto);
                    }

                    break;
                case ComponentType.Task:
                    var taskDto = await this.Context.TaskTaggableComponentSet
                        .Include(t => t.Tags)
                        .FirstOrDefaultAsync(t => t.SourceId == source.Value);

                    if (taskDto == null)
                    {
                        taskDto = this.Context.ChangeTracker.Entries<TaskTaggableComponentData>()
                            .FirstOrDefault(t => t.State == EntityState.Added && t.Entity.SourceId == source.Value)
                            ?.Entity;
                    }

                    if (taskDto != null)
                    {
                        snapshot = DataHelper.GetSnapshot(taskDto);
                    }

                    break;
            }

            return snapshot;
        }

        /// <summary>
        /// Runs one query per call with an IN filter on the source ids. There is no change-tracker
        /// fallback, and any type the switch does not list returns an empty list.
        /// </summary>
        private async Task<IEnumerable<TaggableComponentSnapshot>> GetComponentsSnapshot(IEnumerable<EntityId> sources, ComponentType type)
        {
            var sourcesIds = sources.Select(s => s.Value).ToList();
            var snapshots = new List<TaggableComponentSnapshot>();

            switch (type)
            {
                case ComponentType.Proposal:
                case ComponentType.ProposalTemplate:
                    var proposalDto = await this.Context.ProposalTaggableComponentSet
                        .Include(t => t.Proposal)
                        .Include(t => t.Tags)
                        .Where(t => sourcesIds.Contains(t.SourceId))
                        .ToListAsync();

                    if (proposalDto.Any())
                    {
                        snapshots.AddRange(proposalDto.Select(dto => DataHelper.GetSnapshot(dto)));
                    }

                    break;
                case ComponentType.PBS:
                    var pbsDto = await this.Context.PBSTaggableComponentSet
                        .Include(t => t.Tags)
                        .Where(t => sourcesIds.Contains(t.SourceId))
                        .ToListAsync();

                    if (pbsDto.Any())
                    {
                        snapshots.AddRange(pbsDto.Select(dto => DataHelper.GetSnapshot(dto)));
                    }

                    break;
                case ComponentType.Task:
                    var taskDto = await this.Context.TaskTaggableComponentSet
                        .Include(t => t.Tags)
                        .Where(t => sourcesIds.Contains(t.SourceId))
                        .ToListAsync();

                    if (taskDto.Any())
                    {
                        snapshots.AddRange(taskDto.Select(dto => DataHelper.GetSnapshot(dto)));
                    }

                    break;
            }

            return snapshots;
        }

        /// <summary>
        /// PBS components without tasks are skipped. A task with its own tags must share one with
        /// the user; an untagged task is checked against its PBS's resolved tags, which are cached
        /// in pbsTags. Any failure returns false at once, so a PBS already in the cache has passed
        /// its check and is not checked again. An empty effective tag set always denies access.
        /// </summary>
        private bool UserHasFullTaskAccess(IEnumerable<PBSTaggableComponentData> pbsTaggables, ProposalTaggableComponentData proposalTaggable, IEnumerable<Guid> selectedPBS, IEnumerable<Guid> selectedTasks, IEnumerable<Guid> userTags)
        {
            bool hasPBSFilter = selectedPBS.Any();
            bool hasTaskFilter = selectedTasks.Any();

            Dictionary<Guid, IEnumerable<Guid>> pbsTags = new Dictionary<Guid, IEnumerable<Guid>>();

            foreach (var pbs in pbsTaggables.Where(p => p.TaskTaggables.Any()))
            {
                // The PBS filter is applied first, so a task under an unselected PBS is never
                // checked, even when it is in the task filter.
                if (hasPBSFilter && !selectedPBS.Contains(pbs.SourceId))
                {
                    continue;
                }

                foreach (var task in pbs.TaskTaggables)
                {
                    if (hasTaskFilter && !selectedTasks.Contains(task.SourceId))
                    {
                        continue;
                    }

                    // can apply only task tags here
                    if (task.Tags.Any())
                    {
                        // One tag in common with the user is enough for the task to pass.
                        if (!task.Tags.Select(t => t.TagId).Any(t => userTags.Contains(t)))
                        {
                            return false;
                        }
                    }
                    else if (!pbsTags.TryGetValue(pbs.SourceId, out _))
                    {
                        // find closest ancestor that has tags
                        var tags = this.ResolvePBSTags(pbs.SourceId, pbsTaggables, proposalTaggable, pbsTags);

                        // An empty effective tag set, where no PBS in the chain and not the
                        // proposal has tags, fails here.
                        if (!tags.Any(t => userTags.Contains(t)))
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Walks up from the PBS, collecting the ids of untagged PBS components, until it reaches a
        /// tagged PBS, a cached PBS or the root, and falls back to the proposal's tags. The result
        /// is cached for every visited id. Example: A sits in B, which sits in C; only C has tag
        /// t1, so A, B and C are all cached with {t1}.
        /// </summary>
        private IEnumerable<Guid> ResolvePBSTags(Guid pbsId, IEnumerable<PBSTaggableComponentData> pbsTaggables, ProposalTaggableComponentData proposalTaggable, IDictionary<Guid, IEnumerable<Guid>> pbsTags)
        {
            var selectedPBS = new List<Guid>();
            // The PBS must be present in the loaded list, because its Tags are read right after
            // this lookup.
            var pbsTaggable = pbsTaggables.FirstOrDefault(p => p.SourceId == pbsId);

            if (pbsTaggable.Tags.Any())
            {
                var tags = pbsTaggable.Tags.Select(t => t.TagId).ToList();
                // The caller calls this only for an id that is not cached yet, so Add does not
                // meet a duplicate key.
                pbsTags.Add(pbsId, tags);

                return tags;
            }

            selectedPBS.Add(pbsId);

            IEnumerable<Guid> pbses = Enumerable.Empty<Guid>();

            while (pbsTaggable.ContainerId.HasValue && !pbsTaggable.Tags.Any())
            {
                pbsTaggable = pbsTaggables.FirstOrDefault(p => p.Id == pbsTaggable.ContainerId);

                // On a cache hit the ancestor's stored tags are reused; that ancestor is not added
                // to selectedPBS, so the Adds below cannot duplicate its key.
                if (pbsTags.TryGetValue(pbsTaggable.SourceId, out pbses))
                {
                    break;
                }

                // The ancestor is recorded even when it is tagged, so it is cached together with
                // its own tags when the loop ends.
                selectedPBS.Add(pbsTaggable.SourceId);
            }

            // pbses is still the empty sequence when the loop ended on a tagged PBS or at the
            // root; a cached entry that is empty is also recomputed here.
            if (pbses == null || !pbses.Any())
            {
                if (pbsTaggable.Tags.Any())
                {
                    pbses = pbsTaggable.Tags.Select(t => t.TagId).ToList();
                }
                else
                {
                    // The root was reached with no tags on any PBS, so the proposal component's
                    // tags apply.
                    pbses = proposalTaggable.Tags.Select(t => t.TagId).ToList();
                }
            }

            // Every visited PBS id is mapped to the same list instance.
            foreach (var id in selectedPBS)
            {
                pbsTags.Add(id, pbses);
            }

            return pbses;
        }
    }
}
