/*
 * Holds imported indirect pool records and tracks whether each one has been matched against data
 * already in the system. IndirectPoolInfoCollection builds every record through the nested
 * Factory, which calls the private constructor. Each record therefore starts unprocessed and
 * unconflicted until MarkAsProcessed records the outcome. Find looks records up by Id.
 */
using System;
using System.Linq;

using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    /// <summary> Информация о косвенном пуле </summary>
    public sealed class IndirectPoolInfo : BaseInfo
    {
        // methods
        private IndirectPoolInfo(Guid id, string name, string description)
          : base(id)
        {
            // An empty name throws ArgumentNullException just as null does, while the description
            // may be null or empty.
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));

            Name = name;
            Description = description;
            IsProcessed = false;
            IsConflicted = false;
        }


        // properties
        /// <summary> Название </summary>
        public string Name { get; private set; }
        /// <summary> Описание </summary>
        public string Description { get; private set; }
        /// <summary> В системе уже есть соответствующий ресурс </summary>
        public bool IsConflicted { get; private set; }
        /// <summary> Пуст соответствующий ресурс добавлен или разрешён конфликт </summary>
        public bool IsProcessed { get; private set; }


        // methods
        public void MarkAsProcessed(bool isConflicted)
        {
            // Processing is one-way, since nothing here sets IsProcessed back to false. A second
            // call only overwrites IsConflicted.
            IsProcessed = true;
            IsConflicted = isConflicted;
        }


        // factory
        public static class Factory
        {
            // methods
            public static IndirectPoolInfo Create(Guid id,
              string name,
              string description)
            {
                return new IndirectPoolInfo(id, name, description);
            }
        }
    }



    public sealed class IndirectPoolInfoCollection
    {
        private System.Collections.Generic.IList<IndirectPoolInfo> items;


        public IndirectPoolInfoCollection()
        {
            items = new System.Collections.Generic.List<IndirectPoolInfo>();
        }


        // methods
        public void Add(Guid id,
          string name,
          string description)
        {
            // Ids are not checked for uniqueness, so adding the same Id twice keeps both records.
            IndirectPoolInfo info = IndirectPoolInfo.Factory.Create(
              id,
              name,
              description);

            items.Add(info);
        }

        public IndirectPoolInfo Find(Guid id)
        {
            // Returns the earliest added record with that Id, or null when none matches.
            return items.FirstOrDefault(r => r.Id == id);
        }


        // properties
        public int Count
        {
            get
            {
                return items.Count;
            }
        }
    }
}
