/*
 * Holds one COM definition of an algorithm source: a name plus two references, base and factor,
 * that point at burden cost elements by index in the owner's burden cost element list. Both
 * references are stored as shorts, with short.MinValue meaning unset, and are exposed as nullable
 * ints. Setters validate, store, then notify the container; EndEdit and ReadContent require a
 * name, both references, and a base that differs from the factor. When an element changes index,
 * OnElementPositionChanged rewrites any reference that held its old index.
 */
namespace VALNOTEC.ProPricer.Model.Pricing.Source
{
    using VALNOTEC.ProPricer.Data;
    using static VALNOTEC.ProPricer.Data.Core.DTO.AlgorithmData;
    using VALNOTEC.ProPricer.General;
    using VALNOTEC.ProPricer.Model.Core;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Xml;
    using System.Xml.Linq;

    public sealed class COMDefinitionSource : ICOMDefinition
    {
        internal COMDefinitionSourceCollection container;
        internal int position = -1;
        internal COMDefinition data;
        private EditContext editContext;

        /// <summary>
        /// Marks an unset base or factor; it lies below every accepted value, which start at -2.
        /// </summary>
        private const int NullPosition = short.MinValue;

        internal COMDefinitionSource()
        {
        }

        #region IMembershipProvider

        public AlgorithmSource Owner => container?.Owner;

        public COMDefinitionSourceCollection Container => container;

        #endregion

        public int Position
        {
            get { return position; }
            set { container.SetPosition(this, value); }
        }

        public string Name
        {
            get { return data.Name; }
            set { SetName(value); }
        }

        public int? BasePosition
        {
            get { return GetPosition(data.BasePosition); }
            set { SetBasePosition(value); }
        }

        public int? FactorPosition
        {
            get { return GetPosition(data.FactorPosition); }
            set { SetFactorPosition(value); }
        }

        public bool IsNew()
            => editContext != null && editContext.OriginalPosition < 0;

        public bool IsEditing()
            => editContext != null;

        public void BeginEdit()
        {
            if (editContext != null)
                return;

            editContext = new EditContext
            {
                OriginalPosition = position,
                OriginalData = data,
            };
        }

        public void EndEdit()
        {
            if (editContext == null)
                return;

            EnsureIsValid();
            editContext = null;
        }

        public void CancelEdit()
        {
            var session = editContext;
            if (session == null)
                return;

            editContext = null;
            // An uncommitted new definition is removed rather than restored.
            if (session.OriginalPosition < 0)
            {
                container.Remove(this);
                return;
            }

            data = session.OriginalData;
            container.OnItemChanged(this);
            container.SetPosition(this, session.OriginalPosition);
        }

        public void Delete()
            => container.Remove(this);

        /// <summary>
        /// Both references start unset, so EndEdit rejects a new definition until base and factor
        /// are assigned.
        /// </summary>
        internal void InitializeNew()
        {
            data.BasePosition = data.FactorPosition = NullPosition;
            editContext = new EditContext(); // for IsNew
        }

        internal void Initialize(COMDefinition data)
        {
            this.data = data;
        }

        private void EnsureIsValid()
        {
            EnsureIsNonEmptyName(Name);
            EnsureIsNonEmptyFactorPosition(FactorPosition);
            EnsureIsNonEmptyBasePosition(BasePosition);
            // By this point both values are known to be present; with factor 2 and base 2 this
            // throws.
            if (FactorPosition == BasePosition)
                throw new ProPricerException(BOPropertyExceptionMessage.COMDefinition_SameFactorAndBase);
        }

        private void SetName(string value)
        {
            EnsureIsNonEmptyName(value);
            value = value.Trim();

            if (data.Name == value)
                return;

            AlgorithmSource.ValidateMaxLength(value);

            foreach (var item in container)
            {
                if (item == this)
                    continue;

                if (item.Name.Equals(value, StringComparison.OrdinalIgnoreCase))
                    throw new ProPricerException(string.Format(BOPropertyExceptionMessage.DuplicateName, value));
            }

            data.Name = value;
            container.OnItemChanged(this);
        }

        private static void EnsureIsNonEmptyName(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                throw new ProPricerException(BOPropertyExceptionMessage.NameRequired);
        }

        private void SetBasePosition(int? value)
        {
            // A null base throws here, before value.Value is read.
            EnsureIsNonEmptyBasePosition(value);
            EnsureIsValidBasePosition(value.Value);

            // Compares the stored short with the nullable int, so an unchanged value raises no
            // change event.
            if (data.BasePosition == value)
                return;

            // The cast keeps the value, since the range check bounds it by the element count,
            // which the burden cost element collection keeps below short.MaxValue.
            data.BasePosition = (short)value.Value;
            container.OnItemChanged(this);
        }

        private static void EnsureIsNonEmptyBasePosition(int? value)
        {
            if (!value.HasValue)
                throw new ProPricerException(BOPropertyExceptionMessage.COMDefinition_BaseRequired);
        }

        private void EnsureIsValidBasePosition(int value)
        {
            // Base also accepts -2 and -1, while factor must be an element index; with 3 elements,
            // base accepts -2 to 2 and factor accepts 0 to 2.
            if (value < -2 || value >= Owner.BurdenCostElements.Count)
                throw new ProPricerException(BOPropertyExceptionMessage.COMDefinition_BaseNotValid);
        }

        private void SetFactorPosition(int? value)
        {
            EnsureIsNonEmptyFactorPosition(value);
            EnsureIsValidFactorPosition(value.Value);

            if (data.FactorPosition == value)
                return;

            data.FactorPosition = (short)value.Value;
            container.OnItemChanged(this);
        }

        private static void EnsureIsNonEmptyFactorPosition(int? value)
        {
            if (!value.HasValue)
                throw new ProPricerException(BOPropertyExceptionMessage.COMDefinition_FactorRequired);
        }

        private void EnsureIsValidFactorPosition(int value)
        {
            if (value < 0 || value >= Owner.BurdenCostElements.Count)
                throw new ProPricerException(BOPropertyExceptionMessage.COMDefinition_FactorNotValid);
        }

        /// <summary>
        /// NullPosition reads as null; any other stored value is returned as it is.
        /// </summary>
        private static int? GetPosition(int value)
            => value == NullPosition ? (int?)null : value;

        /// <summary>
        /// Called with the element's old index after its Position has changed. Moving the element
        /// at 3 to 1 reports 3 to Count, then Count to 1, so a factor of 3 ends as 1, while shifted
        /// elements update their own references without meeting it.
        /// </summary>
        internal void OnElementPositionChanged(BurdenCostElementSource element, int oldValue)
        {
            var isChanged = false;
            if (data.BasePosition == oldValue)
            {
                data.BasePosition = (short)element.Position;
                isChanged = true;
            }
            if (data.FactorPosition == oldValue)
            {
                data.FactorPosition = (short)element.Position;
                isChanged = true;
            }

            if (isChanged)
                container.OnItemChanged(this);
        }

        /// <summary>
        /// Compares stored fields only; the definition's own position is not part of its content.
        /// </summary>
        internal bool ContentEquals(COMDefinitionSource other)
            => data.BasePosition == other.data.BasePosition &&
               data.FactorPosition == other.data.FactorPosition &&
               data.Name == other.data.Name;

        #region IAlgorithmComponent

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] IAlgorithm IAlgorithmComponent.Owner => Owner;

        #endregion

        #region ICOMDefinition

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] ICOMDefinitionCollection<ICOMDefinition> ICOMDefinition.Container => Container;
        /// <summary>
        /// Non-nullable views; reading one while it is unset throws InvalidOperationException from
        /// Nullable.Value.
        /// </summary>
        int ICOMDefinition.BasePosition => BasePosition.Value;
        int ICOMDefinition.FactorPosition => FactorPosition.Value;

        #endregion

        #region Serialization

        /// <summary>
        /// Writes the stored shorts directly, NullPosition included when a reference is unset.
        /// </summary>
        internal void WriteContent(XElement element)
        {
            element.Add(new XAttribute(XKeys.Name, data.Name));
            element.Add(new XAttribute(XKeys.BasePosition, XmlConvert.ToString(data.BasePosition)));
            element.Add(new XAttribute(XKeys.FactorPosition, XmlConvert.ToString(data.FactorPosition)));
        }

        /// <summary>
        /// Each setter validates as it reads, so a missing Name, BasePosition or FactorPosition
        /// attribute throws. The range checks read the owner's burden cost element count, so those
        /// elements must already be loaded, and SetName needs a container to scan.
        /// </summary>
        internal void ReadContent(XElement element)
        {
            var attribute = element.Attribute(XKeys.Name);
            Name = attribute?.Value;

            attribute = element.Attribute(XKeys.BasePosition);
            BasePosition = attribute != null ? XmlConvert.ToInt16(attribute.Value) : (int?)null;

            attribute = element.Attribute(XKeys.FactorPosition);
            FactorPosition = attribute != null ? XmlConvert.ToInt16(attribute.Value) : (int?)null;

            EnsureIsValid();
        }

        #endregion

        private sealed class EditContext
        {
            public int OriginalPosition = -1;
            public COMDefinition OriginalData;
        }

        private static class XKeys
        {
            public const string Name = "Name";
            public const string BasePosition = "BasePosition";
            public const string FactorPosition = "FactorPosition";
        }
    }
}
