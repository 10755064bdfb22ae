/*
 * Represents imported resources and the list that gathers them. Each ResourceInfo is created
 * through its Factory from name, description, type, class and input type, where name, type and
 * input type are required. A resource starts unprocessed and unconflicted. A later step calls
 * MarkAsProcessed to record whether a matching resource already existed. ResourceInfoCollection
 * creates records from raw fields, finds them by Id and exposes all of them for iteration.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    /// <summary> Информация о ресурсе </summary>
    public sealed class ResourceInfo : BaseInfo
    {
        // methods
        private ResourceInfo(Guid id,
            string name,
            string description,
            string type,
            string @class,
            string inputType)
            : base(id)
        {
            // Name, type and input type must be non-empty, and an empty string throws
            // ArgumentNullException as null does. Description and class may be null.
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));

            if (string.IsNullOrEmpty(type))
                throw new ArgumentNullException(nameof(type));

            if (string.IsNullOrEmpty(inputType))
                throw new ArgumentNullException(nameof(inputType));

            Name = name;
            Description = description;
            Type = type;
            // The @ prefix lets the C# keyword class serve as a parameter name.
            Class = @class;
            InputType = inputType;
            IsProcessed = false;
            IsConflicted = false;
        }


        // properties
        /// <summary> Наименование </summary>
        public string Name { get; private set; }
        /// <summary> Описание </summary>
        public string Description { get; private set; }
        /// <summary> Тип </summary>
        public string Type { get; private set; }
        /// <summary> Класс </summary>
        public string Class { get; private set; }
        /// <summary> Тип ввода </summary>
        public string InputType { get; private set; }
        /// <summary> В системе уже есть соответствующий ресурс </summary>
        public bool IsConflicted { get; private set; }
        /// <summary> Пуст соответствующий ресурс добавлен или разрешён конфликт </summary>
        public bool IsProcessed { get; private set; }

        // methods
        public void MarkAsProcessed(bool isConflicted)
        {
            // After the first call IsProcessed stays true, and later calls only overwrite
            // IsConflicted.
            IsProcessed = true;
            IsConflicted = isConflicted;
        }

        // factory
        public static class Factory
        {
            // methods
            public static ResourceInfo Create(Guid id,
                string name,
                string description,
                string type,
                string @class,
                string inputType)
            {
                return new ResourceInfo(id, name, description, type, @class, inputType);
            }
        }
    }

    public sealed class ResourceInfoCollection
    {
        private IList<ResourceInfo> items;


        public ResourceInfoCollection()
        {
            items = new List<ResourceInfo>();
        }


        public void Add(Guid id, string name, string description, string type, string @class, string inputType)
        {
            // If the constructor throws, the exception reaches the caller and the list is
            // unchanged.
            var item = ResourceInfo.Factory.Create(id, name, description, type, @class, inputType);
            items.Add(item);
        }

        public ResourceInfo Find(Guid id)
        {
            // Returns the first match or null. Duplicate Ids are allowed by Add.
            return items.FirstOrDefault(r => r.Id == id);
        }

        public IEnumerable<ResourceInfo> GetResources()
        {
            // Hands out the backing list, so enumeration reflects later Add calls.
            return items;
        }

        public int Count
        {
            get
            {
                return items.Count;
            }
        }
    }
}
