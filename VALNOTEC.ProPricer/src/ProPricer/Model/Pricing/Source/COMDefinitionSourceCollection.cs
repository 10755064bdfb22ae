/*
 * Keeps an ordered list of COM definitions for an algorithm source, capped at 256 entries. Each
 * item stores its own index and a reference back to the collection. Adding, removing and moving
 * items keep those stored indexes equal to the list slots and raise Changed events. Burden cost
 * element moves are passed on to every item, and deleting an element is refused while any
 * definition uses it. The list is saved to and loaded from XML as a COMDefinitions container of
 * COMDefinition elements.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using VALNOTEC.Core.Collections;
using static VALNOTEC.ProPricer.Data.Core.DTO.AlgorithmData;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Pricing.Source
{
    public sealed class COMDefinitionSourceCollection : InternalListBase<COMDefinitionSource>, ICOMDefinitionCollection<COMDefinitionSource>, IAlgorithmComponent, ICoreObservableCollection
    {
        internal COMDefinitionSourceCollection(AlgorithmSource owner)
        {
            Owner = owner;
        }

        public AlgorithmSource Owner { get; private set; }


        public COMDefinitionSource AddNew()
        {
            var item = new COMDefinitionSource();
            item.InitializeNew();
            Add(item);

            return item;
        }


        internal COMDefinitionSource Add(VALNOTEC.ProPricer.Data.Core.DTO.AlgorithmData.COMDefinition source)
        {
            var item = new COMDefinitionSource();
            item.Initialize(source);
            Add(item);

            return item;
        }

        private void Add(COMDefinitionSource item)
        {
            // The cap is checked before anything is added, so the 257th add throws and leaves the
            // list unchanged.
            if (Count == 256)
                throw new ProPricerException(string.Format(BOPropertyExceptionMessage.COMDefinition_MaxCount, 256));

            AddItem(item);
            item.container = this;
            // Count is read after AddItem, so Count - 1 is the last slot; the first item gets
            // position 0.
            item.position = Count - 1;

            RaiseChanged(CoreCollectionChangedEventArgs.ItemAdded(item));
        }

        internal void Remove(COMDefinitionSource item)
        {
            int index = item.position;
            RemoveItemAt(index);

            // Every item from the removed index onward has its stored position lowered by one, so
            // removing B from A,B,C leaves C at position 1.
            for (int i = index; i < Count; i++)
                items[i].position--;

            item.container = null;

            RaiseChanged(CoreCollectionChangedEventArgs.ItemRemoved(item));
        }

        internal void SetPosition(COMDefinitionSource item, int value)
        {
            // The target is clamped to 0..Count-1; asking for position 10 in a three-item list
            // moves the item to 2.
            value = Math.Max(0, Math.Min(value, Count - 1));
            int oldValue = item.position;
            if (value == oldValue)
                return;

            if (value > oldValue)
            {
                for (int i = oldValue; i < value; i++)
                    MoveItem(items[i + 1], i);
            }
            else
            {
                // Moving backward walks down from the old index, copying each lower neighbour up
                // one slot before that slot is overwritten.
                for (int i = oldValue; i > value; i--)
                    MoveItem(items[i - 1], i);
            }

            MoveItem(item, value);

            // One Refresh event covers every shifted position.
            RaiseChanged(CoreCollectionChangedEventArgs.Refresh);
        }

        private void MoveItem(COMDefinitionSource item, int index)
        {
            items[index] = item;
            item.position = index;
        }

        internal void OnElementPositionChanged(BurdenCostElementSource element, int oldValue)
        {
            foreach (var item in items)
                item.OnElementPositionChanged(element, oldValue);
        }

        internal void OnElementDeleting(BurdenCostElementSource element)
        {
            foreach (var item in items)
            {
                // The check compares positions, so a definition whose base or factor points at the
                // element's position blocks the delete.
                if (item.BasePosition == element.Position || item.FactorPosition == element.Position)
                    throw new ProPricerException(string.Format(BOExceptionMessage.BurdenCostElement_CannotDeleteUsedAsCOM, element.Name));
            }
        }

        internal void OnItemChanged(COMDefinitionSource item)
        {
            RaiseChanged(CoreCollectionChangedEventArgs.ItemChanged(item));
        }


        private void RaiseChanged(CoreCollectionChangedEventArgs e)
        {
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot leave a null delegate.
            var handler = Changed;

            if (handler != null)
                handler(this, e);
        }

        public event CoreCollectionChangedEventHandler Changed;


        IAlgorithm IAlgorithmComponent.Owner => Owner;


        internal void WriteContent(XElement ownerElement)
        {
            // An empty collection writes no container, and ReadContent then returns early because
            // the container is missing.
            if (Count == 0)
                return;

            var container = new XElement(XKeys.Container);

            foreach (var item in this)
            {
                var element = new XElement(XKeys.Element);
                item.WriteContent(element);
                container.Add(element);
            }

            ownerElement.Add(container);
        }

        internal void ReadContent(XElement ownerElement)
        {
            var container = ownerElement.Element(XKeys.Container);

            if (container == null)
                return;

            var items = container.Elements(XKeys.Element);

            foreach (var element in items)
            {
                var target = new COMDefinitionSource();
                // Each item is added before its content is read, so it already has its container
                // and position, and the 256 cap also applies while loading.
                Add(target);
                target.ReadContent(element);
            }
        }

        static class XKeys
        {
            public const string Container = "COMDefinitions";
            public const string Element = "COMDefinition";
        }
    }
}
