/*
 * Builds the distinct values that a proposal's tasks hold in one summary field, each with the ids
 * of the tasks holding it, then appends the field's title-table titles that no task added.
 * GetWBSElements walks every task, and GetWBSElement finds or creates one DTO per distinct value
 * and appends the task id. Everything collects in the wbsElements field, which is created once per
 * instance and not cleared, so a second call on the same instance extends the earlier list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.BELROTIX.PP9WebAPI.Import.DTOs.CE;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Import.Services
{
    public class WBSElementService : PP9WebAPI.Services.WorkspaceBaseService
    {
        /// <summary>
        /// This accumulator is shared by all calls on this instance, and the caller receives this
        /// same list object.
        /// </summary>
        private IList<WBSElementDTO> wbsElements;

        public WBSElementService(Workspace workspace) : base(workspace) {
            wbsElements = new List<WBSElementDTO>();
        }

        /// <summary>
        /// Unlike the other services this is not an iterator: it runs at call time and throws
        /// InvalidOperationException if the proposal or the summary field definition with WBSId is
        /// not found.
        /// </summary>
        public IEnumerable<WBSElementDTO> GetWBSElements(Guid proposalId, Guid WBSId)
        {
            Workspace.Proposals.Open();
            try
            {
                var proposal = Workspace.Proposals.Find(proposalId);

                if (proposal == null)
                {
                    throw new InvalidOperationException("Proposal doesn't exists");
                }

                proposal.Open();

                try
                {
                    var WbsField = proposal.SummaryFieldDefinitions.Find(WBSId);

                    if (WbsField == null)
                    {
                        throw new InvalidOperationException("Summary Field Definition doesn't exists");
                    }

                    foreach (var task in proposal.Tasks.Items())
                    {
                        // Each task is opened only while its value is read, and finally closes it
                        // even if GetWBSElement throws.
                        task.Open();
                        try
                        {
                            var value = task.SummaryFields[WbsField];

                            // Tasks with no value in this field are skipped, so their ids appear
                            // in no element's TaskIds.
                            if (value == null || !value.HasValue || !value.Value.HasValue)
                            {
                                continue;
                            }

                            GetWBSElement(value.Value, task.Id.Value);
                        }
                        finally
                        {
                            task.Close();
                        }                        
                    }

                    // This runs after the task loop, so titles already collected from tasks are
                    // found by id and not added twice.
                    GetUnusedWBSElements(WbsField);

                    // The list is returned inside the try, so the finally blocks close the
                    // proposal and then the collection before the caller gets it; the DTOs hold
                    // only copied values.
                    return wbsElements;
                       
                }
                finally
                {
                    proposal.Close();
                }
            }
            finally
            {
                Workspace.Proposals.Close();
            }
        }

        private void GetUnusedWBSElements(SummaryFieldDefinition definition)
        {
            // Only a text field with a title table (the WBS catalog) has unused titles to add.
            if(definition.DataType != SummaryFieldDataType.Text || (definition.DataType == SummaryFieldDataType.Text && definition.TitleTable == null))
            {
                return;
            }

            var titles = definition.TitleTable;
            titles.Open();
            try
            {
                foreach (var title in titles.Elements.Items())
                {
                    // Each title is checked by id with a linear scan of the list collected so far.
                    if (wbsElements.FirstOrDefault(e => e.Id == title.Id.Value) == null)
                    {
                        title.Open();
                        try
                        {
                            wbsElements.Add(new WBSElementDTO()
                            {
                                Id = title.Id.Value,
                                Name = title.Name,
                                Description = title.Description,
                                ParentName = title.ParentTitle?.Name,
                                ValueType = "Title",
                                TaskIds = new Guid[0]
                            });
                        }
                        finally
                        {
                            title.Close();
                        }
                    }
                }
            }
            finally
            {
                titles.Close();
            }
        }

        private void GetWBSElement(SummaryFieldValue value, Guid taskId)
        {
            WBSElementDTO wbsElement;
            // Titles are matched by id, while standard values and other values are matched by Name
            // text. For example, two tasks holding standard value "A" share one element whose
            // TaskIds lists both ids in task order, and a plain value whose text equals an
            // existing Name also joins that element.
            if (value.Type == SummaryFieldValueType.Title)
            {
                wbsElement = wbsElements.FirstOrDefault(e => e.Id == value.Title.Id.Value);
                if(wbsElement == null)
                {
                    wbsElement = this.CreateWBSTitleElementDTO(value.Title);
                    wbsElements.Add(wbsElement);
                }
            }
            else if(value.Type == SummaryFieldValueType.StandardValue)
            {
                wbsElement = wbsElements.FirstOrDefault(e => e.Name == value.StandardValue.Value);
                if (wbsElement == null)
                {
                    wbsElement = this.CreateWBSStandardValueElementDTO(value.StandardValue);
                    wbsElements.Add(wbsElement);
                }
            }
            else
            {
                // Any other value type is keyed by its ToString text, so values with equal text
                // share one element.
                wbsElement = wbsElements.FirstOrDefault(e => e.Name == value.Value.ToString());
                if (wbsElement == null)
                {                    
                    wbsElement = this.CreateWBSValueElementDTO(value.Value.ToString());
                    wbsElements.Add(wbsElement);
                }                
            }

            // TaskIds grows by one and the task id goes into the new last slot, so a length-2
            // array becomes length 3 with the id at index 2. Passing TaskIds by ref requires it to
            // be a field, not a property.
            Array.Resize(ref wbsElement.TaskIds, wbsElement.TaskIds.Length + 1);
            wbsElement.TaskIds[wbsElement.TaskIds.Length - 1] = taskId;
        }

        private WBSElementDTO CreateWBSTitleElementDTO(Title title)
        {
            if(title != null)
            {
                // The title and its parent are opened so their names and the description can be
                // read, and finally closes both after the DTO is built.
                title.Open();
                if(title.ParentTitle != null)
                {
                    title.ParentTitle.Open();
                }

                try
                {
                    return new WBSElementDTO()
                    {
                        Id = title.Id.Value,
                        Name = title.Name,
                        Description = title.Description,
                        ParentName = title.ParentTitle?.Name,
                        ValueType = "Title",
                        TaskIds = new Guid[0]
                    };
                }
                finally
                {
                    title.Close();
                    if (title.ParentTitle != null)
                    {
                        title.ParentTitle.Close();
                    }
                }
            }
            return null;
        }

        private WBSElementDTO CreateWBSStandardValueElementDTO(SummaryFieldStandardValue value)
        {
            if (value != null)
            {
                // The standard value is open only while its fields are copied, and a null argument
                // returns null.
                value.Open();
                
                try
                {
                   
                    return new WBSElementDTO()
                    {
                        Id = value.Id.Value,
                        Name = value.Value,
                        Description = value.Description,
                        ValueType = "StandardValue",
                        TaskIds = new Guid[0]
                    };
                }
                finally
                {
                    value.Close();
                   
                }
            }
            return null;
        }

        private WBSElementDTO CreateWBSValueElementDTO(string value)
        {
            // A plain value has no id or description, so only Name, ValueType and an empty TaskIds
            // are set.
            return new WBSElementDTO()
            {
                Name = value,
                ValueType = "String",
                TaskIds = new Guid[0] 
            };
        }
    }
}
