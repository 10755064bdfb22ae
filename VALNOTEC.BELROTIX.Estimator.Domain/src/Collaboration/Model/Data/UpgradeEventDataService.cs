/*
 * Brings stored event payload text up to the current schema version for its event type. At
 * construction it scans the assembly that declares IDataUpgradeContainer for concrete implementers
 * tagged with EventTypeAttribute, creates one instance of each, and keys them by event type.
 * Upgrade looks up that map. Types with no container pass through untouched. Otherwise the text is
 * wrapped by the factory, its stored version is read, and every upgrade step with a higher target
 * version is applied in ascending order before the data is serialized back to text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data
{
    public sealed class UpgradeEventDataService
    {
        /// <summary>
        /// Built once in the constructor and only read afterwards.
        /// </summary>
        private Dictionary<EventType, IDataUpgradeContainer> items;

        private IDataContainerFactory dataContainerFactory;

        public UpgradeEventDataService(IDataContainerFactory dataContainerFactory)
        {
            this.dataContainerFactory = dataContainerFactory ?? throw new ArgumentNullException(nameof(dataContainerFactory));
            this.items = this.GetEventTypeDataUpgrades();
        }

        private Dictionary<EventType, IDataUpgradeContainer> GetEventTypeDataUpgrades()
        {
            var types = new Dictionary<EventType, IDataUpgradeContainer>();
            // Only this one assembly is scanned, so containers declared elsewhere are never
            // registered. Abstract types are skipped because they cannot be instantiated.
            var items = typeof(IDataUpgradeContainer).GetTypeInfo().Assembly.GetTypes().Where(t => t.GetTypeInfo().GetInterfaces().Contains(typeof(IDataUpgradeContainer)) && !t.GetTypeInfo().IsAbstract);

            foreach (var item in items)
            {
                var attr = item.GetTypeInfo().GetCustomAttribute<EventTypeAttribute>();

                if (attr != null)
                {
                    var key = attr.Type;

                    // Activator needs a public parameterless constructor. A container without one
                    // makes construction throw.
                    if (Activator.CreateInstance(item) is IDataUpgradeContainer value)
                    {
                        // Dictionary.Add throws if two containers claim the same event type, so
                        // duplicate attributes fail the constructor.
                        types.Add(key, value);
                    }
                }
            }

            return types;
        }

        public string Upgrade(EventType type, string storeData)
        {
            IDataUpgradeContainer upgradeContainer = null;

            // An event type with no registered container has no upgrades, so the stored text is
            // returned as is.
            if (!this.items.TryGetValue(type, out upgradeContainer))
            {
                return storeData;
            }

            return this.Upgrade(upgradeContainer, storeData);
        }

        private string Upgrade(IDataUpgradeContainer upgradeContainer, string storedData)
        {
            var dataContainer = this.dataContainerFactory.Create(storedData);
            var version = dataContainer.GetVersion();

            // Returning the original string here avoids re-serializing data that is already
            // current.
            if (upgradeContainer.CurrentVersion == version)
            {
                return storedData;
            }

            // Example: with a stored version of 1 and steps targeting 2 and 3, step 2 runs, then
            // step 3, each changing the same container. If the stored version is already at or
            // above every target, no step runs but the text is still rebuilt by ToText.
            foreach (var i in upgradeContainer.Upgrades.Where(i => i.ToVersion > version).OrderBy(u => u.ToVersion))
            {
                i.Upgrade(dataContainer);
            }

            return dataContainer.ToText();
        }
    }
}
