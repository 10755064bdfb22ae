/*
 * Base classes for runtime report parameters. A value passes through SetValue, which checks
 * CanAssignValue, then TranslateValue, then ValidateValue, and is finally stored through the Value
 * setter, which calls OnValueChanged. Defaults are assigned straight to Value and skip both the
 * assignability check and validation.
 */
namespace VALNOTEC.BELROTIX.Reports.Parameters.Runtime
{
    using System;

    public abstract class RuntimeReportParameter
    {
        public RuntimeReportParameter(ReportParameterDefinition definition)
        {
            this.Definition = definition ?? throw new ArgumentNullException(nameof(definition));
        }

        public void SetDefaultValue()
        {
            this.SetDefaultValueCore();
        }

        /// <summary>
        /// Uses the definition's default only when one was set and it is already of type TValue;
        /// otherwise systemDefault. An Int parameter with the default "5" as a string falls back to
        /// 0. A null default also fails the type test and falls back.
        /// </summary>
        protected virtual TValue GetDefaultValue<TValue>(TValue systemDefault)
        {
            if (this.Definition.HasDefaultValue && this.Definition.DefaultValue is TValue)
            {
                return (TValue)this.Definition.DefaultValue;
            }

            return systemDefault;
        }

        protected virtual void SetDefaultValueCore()
        {
        }

        public void SetValue(object value)
        {
            // A value that CanAssignValue rejects is ignored without an error and leaves the
            // current value in place.
            if (this.CanAssignValue(value))
            {
                this.SetValueCore(value);
            }
        }

        protected abstract void SetValueCore(object value);

        protected abstract bool CanAssignValue(object value);

        public ReportParameterDefinition Definition { get; }
        public string Name => this.Definition.Name;

        public bool IsEmptyValue()
        {
            return this.IsEmptyValueCore();
        }

        /// <summary>
        /// Public and abstract, so each concrete parameter decides emptiness; Bool and Int never
        /// report empty.
        /// </summary>
        public abstract bool IsEmptyValueCore();

        public override string ToString()
        {
            return this.Name;
        }
    }

    public abstract class RuntimeReportParameter<T> : RuntimeReportParameter
    {
        protected T value;

        public RuntimeReportParameter(ReportParameterDefinition definition) : base(definition)
        {
        }

        /// <summary>
        /// Sealed so that every subclass goes through translation and then the typed SetValueCore
        /// overload; subclasses customise through TranslateValue and ValidateValue instead.
        /// </summary>
        protected sealed override void SetValueCore(object value)
        {
            var translateValue = this.TranslateValue(value);

            this.SetValueCore(translateValue);
        }

        protected virtual void ValidateValue(T value)
        {
        }

        protected virtual void SetValueCore(T value)
        {
            this.ValidateValue(value);

            this.Value = value;
        }

        public T Value
        {
            get
            {
                return this.value;
            }
            // Raises OnValueChanged on every assignment, including defaults, even when the value
            // is unchanged.
            protected set
            {
                this.value = value;
                this.OnValueChanged();
            }
        }

        protected virtual void OnValueChanged()
        {
        }

        protected abstract T TranslateValue(object value);
    }
}
