using System.Diagnostics;


namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Represents a binded object property and provides programmatic access
    /// to the corresponding component and descriptor, allowing us to 
    /// get/set the property value at run-time and providing a uniformed 
    /// execution environment for these kinds of operations
    /// </summary>
    [DebuggerDisplay("{Id}")]
    public struct BOProperty
    {
        /// <summary>
        /// The struct only pairs a component with a descriptor; every member below forwards to the
        /// descriptor with this component, so the descriptor holds all the rules and the state
        /// lives in the component.
        /// </summary>
        private IBOComponent component;
        private IBOPropertyDescriptor descriptor;

        /// <summary>
        /// Instances are created only inside the assembly. A default-constructed value has both
        /// fields null, so any member that reads the descriptor would throw a
        /// NullReferenceException.
        /// </summary>
        internal BOProperty(IBOComponent component, IBOPropertyDescriptor descriptor)
        {
            this.component = component;
            this.descriptor = descriptor;
        }

        /// <summary>
        /// Gets the business object's component that provides the value
        /// for the property described by the <see cref="Descriptor"/>
        /// </summary>
        public IBOComponent Component
        {
            get { return this.component; }
        }

        /// <summary>
        /// Gets the descriptor that defines the semantics of the property
        /// </summary>
        public IBOPropertyDescriptor Descriptor
        {
            get { return this.descriptor; }
        }

        /// <summary>
        /// Gets the unique identifier that characterizes the descriptor
        /// </summary>
        public BOPropertyId Id
        {
            // The debugger display uses Id, so a default instance also fails when it is shown in
            // the debugger.
            get { return this.Descriptor.Id; }
        }

        /// <summary>
        /// Gets a description that characterizes the property represented by the descriptor
        /// </summary>
        public string Description
        {
            get { return this.Descriptor.GetDescription(this.Component); }
        }

        /// <summary>
        /// Gets a value indicating whether the property is readonly for the bound component
        /// </summary>
        public bool IsReadOnly
        {
            get { return this.Descriptor.IsReadOnly(this.Component); }
        }

        /// <summary>
        /// Gets a value indicating whether the value is calculated rather than set or loaded
        /// from a storage for the bound component
        /// </summary>
        public bool IsCalculable
        {
            get { return this.Descriptor.IsCalculable(this.Component); }
        }

        /// <summary>
        /// Gets a value indicating whether the property is requirable for the bound component
        /// </summary>
        public bool IsRequired
        {
            get { return this.Descriptor.IsRequired(this.Component); }
        }

        /// <summary>
        /// Gets a value indicating whether the property is undefined for the bound component
        /// </summary>
        public bool IsUndefined
        {
            get { return this.Descriptor.IsUndefined(this.Component); }
        }

        /// <summary>
        /// Gets or sets the specified value at the bound component's property that is defined by the descriptor
        /// </summary>
        public object Value
        {
            get { return this.Descriptor.GetValue(this.Component); }
            // Setting the value goes through SetValue so that the property setter and the method
            // run the same descriptor call.
            set { this.SetValue(value); }
        }

        /// <summary>
        /// Gets a value valid for the specified type based on the actual value stored at the
        /// bound component's property defined by the descriptor (causes calculations whenever
        /// is required)
        /// </summary>
        public object ActualValue
        {
            // Unlike Value, this may trigger calculations for calculable properties. It is not a
            // plain read of the stored value.
            get { return this.Descriptor.GetActualValue(this.Component); }
        }

        /// <summary>
        /// Gets a value indicating whether the bound component's property that is defined by the
        /// descriptor has a valid value. The value may be empty even if this method
        /// returns true, if there is a set empty value
        /// </summary>
        public bool HasValue
        {
            // A true result can still mean the stored value is an explicitly set empty value.
            get { return this.Descriptor.HasValue(this.Component); }
        }

        /// <summary>
        /// Sets a value (including 'empty') at the bound component's property
        /// that is defined by the descriptor
        /// </summary>
        /// <param name="value">Value to be set</param>
        public void SetValue(object value)
        {
            this.Descriptor.SetValue(this.Component, value);
        }

        /// <summary>
        /// Clears the value at the bound component's property that is defined by the descriptor
        /// </summary>
        public void ClearValue()
        {
            this.Descriptor.ClearValue(this.Component);
        }

        ///////////////////////////////////////////////////////////////////
        // additional commodity members and cast project-defined descriptors
        ///////////////////////////////////////////////////////////////////

        /// <summary>
        /// Casts the bound property descriptor to the specified type
        /// </summary>
        public IBOPropertyDescriptor<T> GetDescriptor<T>()
        {
            // This is a hard cast, so it throws InvalidCastException when the descriptor's value
            // type is not T. Use GetDescriptorAs when that can happen.
            return (IBOPropertyDescriptor<T>)this.Descriptor;
        }

        /// <summary>
        /// Gets the bound property descriptor as the specified type
        /// </summary>
        public IBOPropertyDescriptor<T> GetDescriptorAs<T>()
        {
            // This returns null instead of throwing when the descriptor does not implement the
            // generic interface for T.
            return this.Descriptor as IBOPropertyDescriptor<T>;
        }

        /// <summary>
        /// Casts the bound component to the specified type
        /// </summary>
        public T GetComponent<T>()
            where T : class, IBOComponent
        {
            return (T)this.Component;
        }

        /// <summary>
        /// Gets a value indicating whether the bound component is also of the specified type
        /// and returns that value as that type; otherwise, null is returned
        /// </summary>
        public T GetComponentAs<T>()
            where T : class, IBOComponent
        {
            return this.Component as T;
        }

        /// <summary>
        /// Gets a value about the bound component's property that is defined by
        /// the descriptor by using the casted descriptor of the specified property type
        /// </summary>
        public T GetValue<T>()
        {
            // The generic accessors below all go through the hard cast, so a mismatched T throws
            // instead of returning a default value.
            return this.GetDescriptor<T>().GetValue(this.Component);
        }

        /// <summary>
        /// Gets a value about the bound component's property that is defined by
        /// the descriptor by using the casted descriptor of the specified property type
        /// </summary>
        public BOPropertyValue<T> GetPropertyValue<T>()
        {
            return this.GetDescriptor<T>().GetPropertyValue(this.Component);
        }

        /// <summary>
        /// Gets a value about the bound component's property that is defined by
        /// the descriptor by using the casted descriptor of the specified property type
        /// using the actual value logic
        /// </summary>
        public BOPropertyValue<T> GetActualPropertyValue<T>()
        {
            return this.GetDescriptor<T>().GetActualPropertyValue(this.Component);
        }
    }
}
