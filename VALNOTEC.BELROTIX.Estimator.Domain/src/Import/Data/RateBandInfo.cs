/*
 * Holds imported rate band records and a list that creates them. Records are built only through
 * the nested Factory from id, name, description and input type. Each starts unprocessed and
 * unconflicted and is later resolved through MarkAsProcessed. RateBandInfoCollection.Add wraps the
 * factory so callers pass raw fields, and Find locates a record by Id.
 */
using System;
using System.Linq;

using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    /// <summary> Информация о класс ставок </summary>
    public sealed class RateBandInfo : BaseInfo
    {
        // methods
        private RateBandInfo(Guid id,
          string name,
          string description,
          string inputType)
          : base(id)
        {
            // Name and input type must be non-empty, and an empty string throws
            // ArgumentNullException just like null. Description may be null or empty.
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));

            if (string.IsNullOrEmpty(inputType))
                throw new ArgumentNullException(nameof(inputType));

            Name = name;
            Description = description;
            InputType = inputType;
            IsProcessed = false;
            IsConflicted = false;
        }


        // properties
        /// <summary> Наименование </summary>
        public string Name { get; private set; }
        /// <summary> Описание </summary>
        public string Description { get; private set; }
        /// <summary> Тип ввода </summary>
        public string InputType { get; private set; }
        /// <summary> В системе уже есть соответствующий ресурс </summary>
        public bool IsConflicted { get; private set; }
        /// <summary> Пуст соответствующий ресурс добавлен или разрешён конфликт </summary>
        public bool IsProcessed { get; private set; }


        // methods
        public void MarkAsProcessed(bool isConflicted)
        {
            // Sets processed permanently, so a repeat call only changes the conflict flag. For
            // example, MarkAsProcessed(true) followed by MarkAsProcessed(false) leaves IsProcessed
            // true and IsConflicted false.
            IsProcessed = true;
            IsConflicted = isConflicted;
        }


        // factory
        public static class Factory
        {
            // methods
            public static RateBandInfo Create(Guid id,
              string name,
              string description,
              string rateType)
            {
                // The factory's rateType argument becomes the record's InputType.
                return new RateBandInfo(
                  id,
                  name,
                  description,
                  rateType);
            }
        }
    }



    public sealed class RateBandInfoCollection 
    {
        private System.Collections.Generic.IList<RateBandInfo> items;


        public RateBandInfoCollection()
        {
            items = new System.Collections.Generic.List<RateBandInfo>();
        }


        // methods
        public void Add(Guid id,
          string name,
          string description,
          string rateType)
        {
            // If the constructor rejects the arguments, the exception propagates out of Add and
            // nothing is added.
            RateBandInfo info = RateBandInfo.Factory.Create(
              id,
              name,
              description,
              rateType);

            items.Add(info);
        }

        public RateBandInfo Find(Guid id)
        {
            // Returns the first record with that Id, or null. Add keeps records with duplicate
            // Ids.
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
