/*
 * Domain exceptions for custom task field definitions. Each one captures the offending id, name or
 * definition and rejects null for it in the constructor. Each builds its text by overriding a
 * message hook of its base class, so callers pass only the subject. The name-conflict types share
 * an abstract base that adds quoting and punctuation, and the subclasses supply only a reason
 * phrase. The exceptions in the Logic region carry the whole TaskCustomFieldDefinition, and that
 * class throws the data-type and text-support ones itself.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model {

    public sealed class CustomTaskFieldDefinitionNotFoundException : EstimatorException {
        public CustomTaskFieldDefinitionNotFoundException(EntityId id) {
            // This null check lets GetMessage read Id.Value without a guard of its own; every
            // constructor below that takes an argument follows the same pattern.
            if (id == null) { throw new ArgumentNullException("id"); }
            this.Id = id;
        }
        public EntityId Id { get; private set; }

        protected override string GetMessage() {
            // The id's value is wrapped in quotes, so a value printing as 7 gives "Definition '7'
            // not found."
            return "Definition '" + this.Id.Value.ToString() + "' not found.";
        }
    }
    public sealed class CustomTaskFieldNotFoundException : EstimatorException {
        public CustomTaskFieldNotFoundException(EntityId id) {
            if (id == null) {
                throw new ArgumentNullException("id");
            }
            this.Id = id;
        }
        public EntityId Id { get; private set; }

        protected override string GetMessage() {
            return "Custom Task Field '" + this.Id.Value.ToString() + "' not found.";
        }
    }

    /// <summary>
    /// This one derives from DuplicatedException and overrides the entity-type and name hooks
    /// instead of GetMessage, so the base class decides how the text is composed.
    /// </summary>
    public sealed class DuplicatedCustomTaskFieldException : DuplicatedException {
        private TaskCustomFieldName name;

        public DuplicatedCustomTaskFieldException(TaskCustomFieldName name) {
            if (name == null) {throw new ArgumentNullException(nameof(name)); }
            this.name = name;
        }

        protected override string GetEntityType() { return "Custom Task Field"; }
        protected override string GetName() { return this.name.Value; }
    }

    /// <summary>
    /// Template for a custom field name that collides with another identifier; subclasses provide
    /// only the reason phrase through GetReason.
    /// </summary>
    public abstract class CustomTaskFieldNameException : EstimatorException {
        protected abstract string GetReason();

        public CustomTaskFieldNameException(TaskCustomFieldName name) {
            if (name == null) { throw new ArgumentNullException("name"); }
            this.Name = name;
        }
        public TaskCustomFieldName Name { get; private set; }

        /// <summary>
        /// For example, the name "Phase" with the PBS subclass yields "'Phase' exists as PBS
        /// Label." A reason must not end with its own period, because one is appended here.
        /// </summary>
        protected override string GetMessage() { return "'" + this.Name.Value + "' " + this.GetReason() + "."; }
    }

    public sealed class CustomTaskFieldNameExistsAsPBSNameException : CustomTaskFieldNameException {
        public CustomTaskFieldNameExistsAsPBSNameException(TaskCustomFieldName name) : base(name) { }

        protected override string GetReason() { return "exists as PBS Label"; }
    }
    public sealed class CustomTaskFieldNameExistsAsTaskIdException : CustomTaskFieldNameException {
        public CustomTaskFieldNameExistsAsTaskIdException(TaskCustomFieldName name) : base(name) { }

        protected override string GetReason() { return "exists as Task Id"; }
    }
    public sealed class InvalidRequiredCustomTaskFieldWhenHavingTasksException : EstimatorException {
        public InvalidRequiredCustomTaskFieldWhenHavingTasksException(TaskCustomFieldName definition) {
            if (definition == null) { throw new ArgumentNullException("definition"); }
            this.Definition = definition;
        }
        public TaskCustomFieldName Definition { get; private set; }

        /// <summary>
        /// The message leaves out Definition, so a caller that needs the field's name must read the
        /// property.
        /// </summary>
        protected override string GetMessage() { return "Proposal has tasks."; }
    }
    public sealed class CustomTaskFieldLimitException : EstimatorException {
        public CustomTaskFieldLimitException() {  }

        /// <summary>
        /// Parameterless, so the message is constant and carries no field or count.
        /// </summary>
        protected override string GetMessage() { return "Limit is 99 Fields."; }
    }

    #region Logic

    /// <summary>
    /// Exceptions in this region keep the definition itself and read its Name when GetMessage runs,
    /// so a later rename of the definition changes the text.
    /// </summary>
    public sealed class CustomTaskFieldRequiredIsUsedException : EstimatorException {
        public CustomTaskFieldRequiredIsUsedException(TaskCustomFieldDefinition definition) {
            if (definition == null) {throw new ArgumentNullException(nameof(definition)); }
            this.Definition = definition;
        }
        public TaskCustomFieldDefinition Definition { get; private set; }

        protected override string GetMessage() {return this.Definition.Name.Value + " is used.";}
    }
    public sealed class RequiredCustomTaskFieldIsNotAssignedInAllTasksException : EstimatorException {
        public RequiredCustomTaskFieldIsNotAssignedInAllTasksException(TaskCustomFieldDefinition definition) {
            if (definition == null) {throw new ArgumentNullException(nameof(definition)); }
            this.Definition = definition;
        }
        public TaskCustomFieldDefinition Definition { get; private set; }

        protected override string GetMessage() {return this.Definition.Name.Value + " is not assigned in all Tasks.";}
    }
    /// <summary>
    /// Thrown by TaskCustomFieldDefinition.UpdateDataType when the type is changed while list
    /// values exist.
    /// </summary>
    public sealed class CustomTaskFieldDataTypeHasValuesException : EstimatorException {
        public CustomTaskFieldDataTypeHasValuesException(TaskCustomFieldDefinition definition) {
            if (definition == null) {throw new ArgumentNullException(nameof(definition)); }
            this.Definition = definition;
        }
        public TaskCustomFieldDefinition Definition { get; private set; }

        protected override string GetMessage() {return this.Definition.Name.Value + " has values.";}
    }
    /// <summary>
    /// Thrown by the definition's ValidateTextSupport whenever a text-only member is used on a
    /// field that is not Text.
    /// </summary>
    public sealed class InvalidCustomTaskFieldTextSupportException : EstimatorException {
        public InvalidCustomTaskFieldTextSupportException(TaskCustomFieldDefinition definition) {
            if (definition == null) {throw new ArgumentNullException(nameof(definition)); }
            this.Definition = definition;
        }
        public TaskCustomFieldDefinition Definition { get; private set; }

        protected override string GetMessage() {return this.Definition.Name.Value + " support only Date types.";}
    }
    #endregion Logic
}
