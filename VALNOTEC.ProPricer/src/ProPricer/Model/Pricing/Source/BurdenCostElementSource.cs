/*
 * Holds one burden cost element of an algorithm source and keeps it consistent with the collection
 * that contains it. Setters trim and validate input, reject names, codes and descriptions that
 * clash with other elements in the container (ignoring case), store the value, then notify the
 * container so it can re-file the element by type and raise change events. BeginEdit, EndEdit and
 * CancelEdit form an edit session that records the original position and data, so a cancel can put
 * both back or remove an element that was never committed. ReadContent and WriteContent move the
 * same fields to and from XML attributes.
 */
namespace VALNOTEC.ProPricer.Model.Pricing.Source
{
    using VALNOTEC.Core;
    using VALNOTEC.Core.Collections;
    using VALNOTEC.ProPricer.Data;
    using static VALNOTEC.ProPricer.Data.Core.DTO.AlgorithmData;
    using VALNOTEC.ProPricer.General;
    using VALNOTEC.ProPricer.Model.Core;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Xml;
    using System.Xml.Linq;

    /// <remarks>
    /// If Code or Description is set to empty, whitespace or its current value, it is reset to null and falls back to Name.
    /// </remarks>
    public sealed class BurdenCostElementSource : IBurdenCostElement
    {
        /// <summary>
        /// Set by the collection when the element is added and cleared on removal; the duplicate
        /// checks and change notifications in the setters go through it, so they need it set.
        /// </summary>
        internal BurdenCostElementSourceCollection container;
        /// <summary>
        /// Index in the container, kept by the collection; -1 until the element is added.
        /// </summary>
        internal int position = -1;
        internal BurdenCostElement data;
        /// <summary>
        /// Index within the container's type set for this element's Type, maintained by that set;
        /// -1 while the element is in no set.
        /// </summary>
        internal int typeSetIndex = -1;
        /// <summary>
        /// Non-null only while an edit session is open, which is what IsEditing reports.
        /// </summary>
        private EditContext editContext;

        internal BurdenCostElementSource()
        {
        }

        #region IMembershipProvider

        public AlgorithmSource Owner => container?.Owner;

        public BurdenCostElementSourceCollection Container => container;

        #endregion

        public int Position
        {
            get { return position; }
            // Routed through the container, which clamps the value and renumbers the elements in
            // between.
            set { container.SetPosition(this, value); }
        }

        public string Code
        {
            // A null stored Code reads as Name, so renaming also changes the visible code until an
            // explicit code is set.
            get { return data.Code ?? Name; }
            set { SetCode(value); }
        }

        public string Name
        {
            get { return data.Name; }
            set { SetName(value); }
        }

        public string Description
        {
            get { return data.Description ?? Name; }
            set { SetDescription(value); }
        }

        public BurdenCostElementType Type
        {
            get { return data.Type; }
            set { SetType(value); }
        }

        public int TypeSetIndex => typeSetIndex;

        public bool IsPrintable
        {
            get { return data.Printable; }
            set { data.Printable = value; }
        }

        /// <summary>
        /// True only for an element from InitializeNew whose session is still open, because that
        /// context keeps OriginalPosition at -1.
        /// </summary>
        public bool IsNew()
            => editContext != null && editContext.OriginalPosition < 0;

        public bool IsEditing()
            => editContext != null;

        public void BeginEdit()
        {
            // A second call during an open session keeps the first snapshot, so a cancel still
            // returns to the state before the first call.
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

            // Validation runs before the session closes, so a failed EndEdit leaves the element
            // editing and still cancellable.
            EnsureIsValid();
            editContext = null;
        }

        public void CancelEdit()
        {
            var session = editContext;
            if (session == null)
                return;

            editContext = null;
            // An uncommitted new element is dropped instead of restored; deleting stays false
            // here, so the owner gets no delete callbacks.
            if (session.OriginalPosition < 0)
            {
                container.Remove(this);
                return;
            }

            var newData = data;
            data = session.OriginalData;
            // A restored Type that differs from the edited one must move the element between the
            // container's type sets; otherwise a plain change event is enough.
            if (newData.Type != data.Type)
                container.OnItemTypeChanged(this, newData.Type);
            else
                container.OnItemChanged(this);
            // Position is restored after data, so the type set re-sorts the element under its
            // restored Type.
            container.SetPosition(this, session.OriginalPosition);
        }

        public void Delete()
            => container.Remove(this, deleting: true);

        private void EnsureIsValid()
        {
            EnsureIsNonEmptyName(Name);
        }

        /// <summary>
        /// Defaults for an element made through AddNew; the empty EditContext marks it new, so it
        /// stays new until EndEdit succeeds, and CancelEdit removes it.
        /// </summary>
        internal void InitializeNew()
        {
            data.Type = BurdenCostElementType.Regular;
            data.Printable = true;

            editContext = new EditContext(); // for IsNew
        }

        internal void Initialize(BurdenCostElement data)
        {
            this.data = data;
        }

        private void SetCode(string value)
        {
            // Trimmed input that is empty or equal to the current effective Code becomes null,
            // clearing any explicit code. For example, with Name "Labor" and Code "LAB", setting
            // "LAB" clears the code, and Code then reads "Labor".
            if (value != null)
            {
                value = value.Trim();
                if (value == string.Empty || Code == value)
                    value = null; // auto-reset
            }

            // Returning here skips the duplicate scan and the change event when nothing would
            // change.
            if (data.Code == value)
                return;

            AlgorithmSource.ValidateMaxLength(value);

            var effectiveValue = value ?? data.Name;
            // The scan compares the effective code (value, or Name when null) with each other
            // element's effective Code, ignoring case. It is skipped when only the case changes,
            // such as "lab" to "LAB", since this element already holds that code.
            if (effectiveValue != null && !string.Equals(Code, effectiveValue, StringComparison.OrdinalIgnoreCase))
            {
                foreach (var item in container)
                {
                    if (item == this)
                        continue;

                    if (item.Code.Equals(effectiveValue, StringComparison.OrdinalIgnoreCase))
                        throw new ProPricerException(string.Format(BOPropertyExceptionMessage.DuplicateCode, effectiveValue));
                }
            }

            data.Code = value;
            container.OnItemChanged(this);
        }

        private void SetName(string value)
        {
            // Checked before Trim, so a null value raises the required-name error instead of
            // failing on Trim.
            EnsureIsNonEmptyName(value);
            value = value.Trim();

            if (data.Name == value)
                return;

            AlgorithmSource.ValidateMaxLength(value);

            // Besides other names, the new name is checked against other codes and descriptions
            // whenever this element's own Code or Description is null, since those would then read
            // as the new name too.
            foreach (var item in container)
            {
                if (item == this)
                    continue;

                if (item.Name.Equals(value, StringComparison.OrdinalIgnoreCase))
                    throw new ProPricerException(string.Format(BOPropertyExceptionMessage.DuplicateName, value));

                if (data.Code == null && item.Code.Equals(value, StringComparison.OrdinalIgnoreCase))
                    throw new ProPricerException(string.Format(BOPropertyExceptionMessage.DuplicateCode, value));

                if (data.Description == null && item.Description.Equals(value, StringComparison.OrdinalIgnoreCase))
                    throw new ProPricerException(string.Format(BOPropertyExceptionMessage.DuplicateDescription, value));
            }

            data.Name = value;
            container.OnItemChanged(this);
        }

        private static void EnsureIsNonEmptyName(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                throw new ProPricerException(BOPropertyExceptionMessage.NameRequired);
        }

        private void SetDescription(string value)
        {
            if (value != null)
            {
                value = value.Trim();
                if (value == string.Empty || Description == value)
                    value = null; // auto-reset
            }

            if (data.Description == value)
                return;

            AlgorithmSource.ValidateMaxLength(value);

            // Same scheme as SetCode: a null description follows Name, so the clash check uses the
            // effective value.
            var effectiveValue = value ?? data.Name;
            if (effectiveValue != null && !string.Equals(Description, effectiveValue, StringComparison.OrdinalIgnoreCase))
            {
                foreach (var item in container)
                {
                    if (item == this)
                        continue;

                    if (item.Description.Equals(effectiveValue, StringComparison.OrdinalIgnoreCase))
                        throw new ProPricerException(string.Format(BOPropertyExceptionMessage.DuplicateDescription, effectiveValue));
                }
            }

            data.Description = value;
            container.OnItemChanged(this);
        }

        private void SetType(BurdenCostElementType value, bool checkSupported = true)
        {
            var oldValue = data.Type;
            if (oldValue == value)
                return;

            // ReadContent passes checkSupported false, so a stored type that IsSupported rejects
            // can still be loaded.
            if (checkSupported && !value.IsSupported())
                throw new ProPricerException(BOPropertyExceptionMessage.InvalidValue_NotInList);

            data.Type = value;
            // The container receives the old type to find the set the element has to leave.
            container.OnItemTypeChanged(this, oldValue);
        }

        /// <summary>
        /// Compares stored fields, not effective ones, so a null Code and an explicit Code equal to
        /// Name count as different.
        /// </summary>
        internal bool ContentEquals(BurdenCostElementSource other)
            => data.Type == other.data.Type &&
               data.Printable == other.data.Printable &&
               data.Name == other.data.Name &&
               data.Code == other.data.Code &&
               data.Description == other.data.Description;

        #region IAlgorithmComponent

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] IAlgorithm IAlgorithmComponent.Owner => Owner;

        #endregion

        #region IBurdenCostElement

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] IBurdenCostElementCollection<IBurdenCostElement> IBurdenCostElement.Container => Container;

        #endregion

        #region Serialization

        internal void WriteContent(XElement element)
        {
            // Null Code and Description are left out, so reading the element back keeps them null
            // and still following Name.
            if (data.Name != null)
                element.Add(new XAttribute(XKeys.Name, data.Name));
            if (data.Code != null)
                element.Add(new XAttribute(XKeys.Code, data.Code));
            if (data.Description != null)
                element.Add(new XAttribute(XKeys.Description, data.Description));
            element.Add(new XAttribute(XKeys.Type, EnumDescriptor.GetName(data.Type)));
            element.Add(new XAttribute(XKeys.IsPrintable, XmlConvert.ToString(IsPrintable)));
        }

        internal void ReadContent(XElement element)
        {
            // Name is read first because the Code and Description setters fall back to it and
            // check clashes against it; a missing Name attribute makes the Name setter throw. The
            // element must already be in a container, since each setter scans or notifies it.
            var attribute = element.Attribute(XKeys.Name);
            Name = attribute?.Value;

            attribute = element.Attribute(XKeys.Code);
            Code = attribute?.Value;

            attribute = element.Attribute(XKeys.Description);
            Description = attribute?.Value;

            attribute = element.Attribute(XKeys.Type);
            // A missing Type reads as Regular and a missing IsPrintable as true, matching
            // InitializeNew.
            SetType(attribute != null ? EnumDescriptor.ToEnum<BurdenCostElementType>(attribute.Value) : BurdenCostElementType.Regular, checkSupported: false);

            attribute = element.Attribute(XKeys.IsPrintable);
            IsPrintable = attribute != null ? XmlConvert.ToBoolean(attribute.Value) : true;

            EnsureIsValid();
        }

        #endregion

        /// <summary>
        /// OriginalPosition stays -1 when this is created by InitializeNew, which IsNew and
        /// CancelEdit read as never committed.
        /// </summary>
        private sealed class EditContext
        {
            public int OriginalPosition = -1;
            public BurdenCostElement OriginalData;
        }

        private static class XKeys
        {
            public const string Code = "Code";
            public const string Name = "Name";
            public const string Description = "Description";
            public const string Type = "Type";
            public const string IsPrintable = "IsPrintable";
        }
    }
}
