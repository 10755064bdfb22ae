/*
 * Represents an imported task placed under a PBS node. A task holds its offset and duration, a
 * quantity, an optional fee, SOW and BOE text, custom field assignments and two attachment lists.
 * Tasks are built through the Factory, or through TaskInfoCollection.Add, which forwards every
 * argument to it. The original name is kept alongside the current name, so a later rename through
 * SetNewName still leaves the imported name available. The three inner collections are replaced by
 * empty ones when null, so callers can always read and add to them.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    /// <summary> Информация о задаче </summary>
    public sealed class TaskInfo : BaseInfo
    {
        /// <summary>
        /// These backing fields are exposed through read-only properties. The references never
        /// change after construction, but the contents of the collections can.
        /// </summary>
        private CustomTaskFieldAssignmentCollection customFields;
        private TaskAttachmentInfoCollection boeAttachments;
        private TaskAttachmentInfoCollection sowAttachments;

        // methods
        private TaskInfo(Guid id,
            PBSInfo pbs,
            string name,
            string description,
            int offset,
            int duration,
            int quantity = 0,
            string boe = null,
            string sow = null,
            double? fee = null,
            CustomTaskFieldAssignmentCollection customFields = null,
            TaskAttachmentInfoCollection boeAttachments = null,
            TaskAttachmentInfoCollection sowAttachments = null)
            : base(id)
        {
            // Only the name is checked. PBS may be null, and offset, duration and quantity accept
            // any int, including negatives.
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));

            PBS = pbs;
            Name = name;
            // OriginalName is assigned only here, so it keeps the imported name after any rename.
            OriginalName = name;
            Description = description;
            Offset = offset;
            Duration = duration;
            // Quantity is 0 when a factory caller omits it.
            Quantity = quantity;
            Fee = fee;
            BOE = boe;
            SOW = sow;
            // Null collection arguments become empty collections, so CustomFields, BOEAttachments
            // and SOWAttachments are never null.
            this.customFields = customFields ?? new CustomTaskFieldAssignmentCollection();
            this.boeAttachments = boeAttachments ?? new TaskAttachmentInfoCollection();
            this.sowAttachments = sowAttachments ?? new TaskAttachmentInfoCollection();
        }

        // properties
        /// <summary> Информация о ПБС </summary>
        public PBSInfo PBS { get; private set; }
        /// <summary> Наименование </summary> 
        public string Name { get; private set; }
        /// <summary> Оригинальное наименование </summary> 
        public string OriginalName { get; private set; }
        /// <summary> Описание </summary> 
        public string Description { get; private set; }
        /// <summary> Смещение </summary> 
        public int Offset { get; private set; }
        /// <summary> Длительность </summary> 
        public int Duration { get; private set; }
        /// <summary> Количество </summary> 
        public int Quantity { get; private set; }
        /// <summary> Fee </summary>
        public double? Fee { get; private set; }
        /// <summary> BOE </summary> 
        public string BOE { get; private set; }
        /// <summary> SOW </summary> 
        public string SOW { get; private set; }

        /// <summary> Пользовательские поля </summary> 
        public CustomTaskFieldAssignmentCollection CustomFields
        {
            get
            {
                return customFields;
            }
        }

        public TaskAttachmentInfoCollection BOEAttachments
        {
            get
            {
                return boeAttachments;
            }
        }

        public TaskAttachmentInfoCollection SOWAttachments
        {
            get
            {
                return sowAttachments;
            }
        }

        public void SetNewName(string name)
        {
            // Changes Name only and leaves OriginalName as imported. Unlike the constructor, this
            // accepts a null or empty name. For example, a task imported as "Design" and renamed
            // to "Design (2)" reports Name "Design (2)" and OriginalName "Design".
            this.Name = name;
        }

        // factory
        public static class Factory
        {
            // methods
            public static TaskInfo Create(Guid id,
                PBSInfo pbs,
                string name,
                string description,
                int offset,
                int duration,
                int quantity = 0,
                string boe = null,
                string sow = null,
                double? fee = null,
                CustomTaskFieldAssignmentCollection customFields = null,
                TaskAttachmentInfoCollection boeAttachments = null,
                TaskAttachmentInfoCollection sowAttachments = null)
            {
                return new TaskInfo(id,
                    pbs,
                    name, description,
                    offset, duration, quantity,
                    boe, sow, fee,
                    customFields,
                    boeAttachments, sowAttachments);
            }
        }
    }



    /// <summary> Коллекция задач </summary>
    public sealed class TaskInfoCollection :
        System.Collections.Generic.IEnumerable<TaskInfo>
    {
        private System.Collections.Generic.IList<TaskInfo> items;


        public TaskInfoCollection()
        {
            items = new System.Collections.Generic.List<TaskInfo>();
        }


        // properties
        public int Count
        {
            get
            {
                return items.Count;
            }
        }


        // methods
        public void Add(Guid id,
            PBSInfo pbs,
            string name,
            string description,
            int offset,
            int duration, int quantity,
            string boe = null,
            string sow = null,
            double? fee = null,
            CustomTaskFieldAssignmentCollection customFields = null,
            TaskAttachmentInfoCollection boeAttachments = null,
            TaskAttachmentInfoCollection sowAttachments = null)
        {
            // Unlike the factory, Add requires an explicit quantity, while the remaining optional
            // arguments keep their null defaults. A null or empty name makes the constructor
            // throw, and nothing is added.
            TaskInfo info = TaskInfo.Factory.Create(
                id,
                pbs,
                name,
                description,
                offset,
                duration,
                quantity,
                boe,
                sow,
                fee,
                customFields,
                boeAttachments,
                sowAttachments);

            items.Add(info);
        }

        public TaskInfo Find(Guid id)
        {
            // Returns the first task with that Id, or null. Add does not reject duplicate Ids.
            return items.FirstOrDefault(t => t.Id == id);
        }


        // IEnumerable methods
        public System.Collections.Generic.IEnumerator<TaskInfo>
            GetEnumerator()
        {
            return items.GetEnumerator();
        }

        // IEnumerable.IEnumerable methods
        System.Collections.IEnumerator
            System.Collections.IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator delegates to the generic one, so both walk the list in
            // insertion order.
            return this.GetEnumerator();
        }
    }
}
