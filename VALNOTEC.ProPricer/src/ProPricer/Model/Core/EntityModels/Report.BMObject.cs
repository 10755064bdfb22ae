#region Using Directives


using System;
using System.Linq;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using static VALNOTEC.ProPricer.Model.General.Report;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.Core.Collections;

#endregion


namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
   public abstract partial class Report<
      TCollection, TObject>
   {


      /// <summary>
      /// Public base class for the business entity of Report.
      /// </summary>
      [BODescriptorType(typeof(VALNOTEC.ProPricer.Model.General.Report.Descriptor))]
      [BOBaseModelType(typeof(BOBaseModel.Table))]
      public abstract class BMObject :
         UniqueNamedEntity<
            VALNOTEC.ProPricer.Model.Workspace, TCollection, TObject,
            VALNOTEC.ProPricer.Data.Core.DTO.ReportData,
            VALNOTEC.ProPricer.Model.Core.DataBuffers.ReportDataBuffer,
            BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.ReportDataBuffer>>.BMObject,
         VALNOTEC.ProPricer.Model.General.IReport,
         VALNOTEC.ProPricer.Data.IEditableNameProvider,
         VALNOTEC.ProPricer.Data.IEditableDescriptionProvider,
         VALNOTEC.ProPricer.Model.General.IAccessTagTarget
      {


         #region Constructors (AutogenBMObjectBMObjectInternalConstructorCode)

         internal BMObject() { }

         #endregion Constructors


         #region Properties (UniqueNamedEntityBMObjectDefaultPropertiesCode)

         /// <summary>
         /// Decides whether the report can be edited, deleted or flagged as modified; System
         /// reports are read-only.
         /// </summary>
         public abstract VALNOTEC.ProPricer.Data.SourceType SourceType { get; }


         /// <summary>
         /// The sub entity manager for this entity instance.
         /// </summary>
         internal new Report<TCollection, TObject>.BMManager SubEntityManager
         {
            get
            {
               // Assumes parentCollection is always a BMCollectionBase of the same generic pair; a
               // detached object would fail here.
               return ((Report<
                  TCollection, TObject>.BMCollectionBase)this.parentCollection).Manager;
            }
         }


         #endregion Properties


         #region Initialize Methods

         /// <summary>
         /// Performs processing when a new business object is initialized.
         /// </summary>
         protected override void OnInitializeNew()
         {
            base.OnInitializeNew();
            // Standard fields are reset before the report-specific ones; a new report starts in
            // the Custom category with an empty, non-null definition.
            BOStandardDataBuffer.InitializeNew(
               dataBuffer);
            this.dataBuffer.Category =
               this.Parent.ReportDefaults.Categories.Custom;
            this.dataBuffer.Definition =
               string.Empty;
         }


         #endregion Initialize Methods


         #region Master Data 

         /// <summary>
         /// Updates the data context for the specified <see
         /// cref="CoreDataFlags.Master"/> data flag.
         /// </summary>
         /// <param name="source">The reference data source.
         /// </param>
         protected override void UpdateContent(
            VALNOTEC.ProPricer.Data.Core.DTO.ReportData source)
         {
            base.UpdateContent(source);
            // Only Master data carries the standard fields, category and definition; other flags
            // leave the buffer as it is.
            if (source.dataFlags[CoreDataFlags.Master])
            {
               BOStandardDataBuffer.UpdateContent(dataBuffer,
                  source);
               // The stored category id is turned back into a category object through the system
               // defaults; what an unknown id gives depends on Resolve.
               this.dataBuffer.Category =
                  this.SystemEntityManager.ReportDefaults.Category.Resolve(
                     source.CategoryId);
               this.dataBuffer.Definition =
                  source.Definition;
            }
         }


         /// <summary>
         /// Pushes the data from the specified <see cref="CoreDataFlags.Master"/> data flag
         /// to the source.
         /// </summary>
         /// <param name="target">The target data source to push data in.
         /// </param>
         protected override void PushContent(
            VALNOTEC.ProPricer.Data.Core.DTO.ReportData target)
         {
            base.PushContent(target);
            if (target.dataFlags[CoreDataFlags.Master])
            {
               // Report type and source type come from the class and the instance, not the buffer,
               // so they are always written and cannot be edited.
               target.ReportType = Report<TCollection, TObject>.EntityType;
               target.SourceType = this.SourceType;
               BOStandardDataBuffer.PushContent(this.dataBuffer, target);
               // With no category, CategoryId is left at whatever the target already holds.
               if (this.dataBuffer.Category != null)
                  target.CategoryId = this.dataBuffer.Category.Id;
               target.Definition = this.dataBuffer.Definition;
            }
         }


         /// <summary>
         /// Determines whether the current <see cref="CoreDataFlags.Master"/> data flag
         /// contents equals the specified one.
         /// </summary>
         private static bool MasterDataEquals(
            VALNOTEC.ProPricer.Model.Core.DataBuffers.ReportDataBuffer x,
            VALNOTEC.ProPricer.Model.Core.DataBuffers.ReportDataBuffer y)
         {
            // Category is compared by reference and Definition by string value; these must match
            // the fields copied in UpdateContent and PushContent, or edits will be missed or
            // flagged falsely.
            return
               BOStandardDataBuffer.Equals(x, y) &&
               x.Category == y.Category &&
               x.Definition == y.Definition;
         }


         #endregion Master Data


         #region Other Members

         /// <summary>
         /// Determines whether the current instance can be deleted.
         /// </summary>
         protected override bool IsDeletableCore()
         {
            // System reports can never be deleted, whatever the base class allows.
            return
               this.SourceType != SourceType.System &&
               base.IsDeletableCore();
         }


         /// <summary>
         /// Determines whether the current instance can be edited.
         /// </summary>
         protected override bool IsEditableCore()
         {
            // System reports can never be edited, whatever the base class allows.
            return
               this.SourceType != SourceType.System &&
               base.IsEditableCore();
         }


         /// <summary>
         /// Updates information regarding modification.
         /// </summary>
         protected override void UpdateModificationFlags()
         {
            base.UpdateModificationFlags();
            // System reports never report Master changes, so they are never treated as needing a
            // save.
            this.editContext.SetModificationFlags(CoreDataFlags.Master,
               this.SourceType != SourceType.System &&
               !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
         }


         #endregion Other Members


         #region Get Validation Rules

         /// <summary>
         /// Gets the validation rules that are effective for the business object.
         /// </summary>
         protected override BOValidationRule[] GetValidationRules()
         {
            return
               VALNOTEC.ProPricer.Model.General.Report.Rules.GetRules();
         }


         #endregion Get Validation Rules


         #region Uniqueness Violation Rules

         /// <summary>
         /// Validates UniqueKey rule stating that Name must be a unique value.
         /// </summary>
         internal sealed override bool ValidateUniqueKeyRule(
            BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
         {
            // The base check runs first; its failure is returned as it is, without the
            // report-specific message.
            if (!base.ValidateUniqueKeyRule(sender, ref errorInfo))
               return false;

            // A name only has to be unique among reports of the same type; a batch and a regular
            // report may share a name. Any match found by Find, other than this report, counts as a clash.
            var match = (VALNOTEC.ProPricer.Data.ReportType.Batch == VALNOTEC.ProPricer.Model.Core.EntityModels.Report<TCollection, TObject>.EntityType ?
               this.Parent.Reports.BatchReports.AsReport<BatchReport>() :
               this.Parent.Reports.RegularReports.AsReport<RegularReport>())
               .Find(this.dataBuffer.Name);
            if (match != null && !object.ReferenceEquals(match, this))
            {
               // The error message includes the name that clashed.
               sender.SetErrorInfo(this, ref errorInfo,
                  ExceptionMessage.Format(
                  BOExceptionMessage.UniquenessViolated_Report.Value,
                     this.dataBuffer.Name));
               return false;
            }


            return true;
         }


         #endregion Uniqueness Violation Rules


         #region Business Object Implementation

         /// <summary>
         /// Gets or sets the report name.
         /// </summary>
         public string Name
         {
            get { return VALNOTEC.ProPricer.Model.General.Report.Properties.NameProperty.GetDescriptor().GetValue(this); }
            set { VALNOTEC.ProPricer.Model.General.Report.Properties.NameProperty.GetDescriptor().SetValue(this, value); }
         }


         /// <summary>
         /// Gets or sets the description.
         /// </summary>
         public string Description
         {
            get { return VALNOTEC.ProPricer.Model.General.Report.Properties.DescriptionProperty.GetDescriptor().GetValue(this); }
            set { VALNOTEC.ProPricer.Model.General.Report.Properties.DescriptionProperty.GetDescriptor().SetValue(this, value); }
         }


         /// <summary>
         /// Gets or sets the report category of the current instance.
         /// </summary>
         public ReportCategory Category
         {
            get { return VALNOTEC.ProPricer.Model.General.Report.Properties.CategoryProperty.GetDescriptor().GetValue(this); }
            set { VALNOTEC.ProPricer.Model.General.Report.Properties.CategoryProperty.GetDescriptor().SetValue(this, value); }
         }


         /// <summary>
         /// Gets the report type of the current instance.
         /// </summary>
         public VALNOTEC.ProPricer.Data.ReportType ReportType
         {
            get { return Report<TCollection, TObject>.EntityType; }
         }


         /// <summary>
         /// Gets or sets the report definition.
         /// </summary>
         public string Definition
         {
            get { return VALNOTEC.ProPricer.Model.General.Report.Properties.DefinitionProperty.GetDescriptor().GetValue(this); }
            set { VALNOTEC.ProPricer.Model.General.Report.Properties.DefinitionProperty.GetDescriptor().SetValue(this, value); }
         }




         /// <summary>
         /// Gets the settings of the current instance.
         /// </summary>
         public string GetSettings()
         {
            // Settings are kept per report and per current user; two users of one report each read
            // their own.
            var q = new
               ServerCommand.GetReportSettings()
            {
               ReportId = this.Id,
               UserId = this.ParentWorkspace.CurrentUser.Id
            };
            // Makes a call to the server on every use; nothing is cached here.
            this.DataManager.ExecuteServerCommand(q);
            return q.Data;
         }


         /// <summary>
         /// Saves the settings for the current instance.
         /// </summary>
         public void SaveSettings(string data)
         {
            // Overwrites the settings of the current user only, for this report's Id.
            var q = new
               ServerCommand.SaveReportSettings()
            {
               ReportId = this.Id,
               UserId = this.ParentWorkspace.CurrentUser.Id,
               Data = data
            };
            this.DataManager.ExecuteServerCommand(q);
         }


         #endregion Business Object Implementation


         #region IAccessTagTarget Members

         /// <summary>
         /// Gets a read-only flags collection of the current instance.
         /// </summary>
         public AccessTagSet AccessTags
         {
            // CoreGetAccessTags supplies the read-only set; changes go through SetAccessTags.
            get { return this.CoreGetAccessTags(); }
         }


         /// <summary>
         /// Updates the access tags of the current instance.
         /// </summary>
         public void SetAccessTags(SetBuffer<AccessTag> accessTags)
         {
            this.CoreSetAccessTags(accessTags);
         }


         #endregion


         #region Inner Classes 

         /// <summary>
         /// Internal model for the data flags for <see cref="Report"/>.
         /// </summary>
         internal class DataFlags : 
            VALNOTEC.ProPricer.Model.General.Report.DataFlags
         {
         }


         /// <summary>
         /// Defines the rules for the class <see cref="Report"/>.
         /// </summary>
         public abstract class Rules : 
            VALNOTEC.ProPricer.Model.General.Report.Rules
         {
            /// <summary>
            /// Internal constructor, so rule sets cannot be derived outside this assembly.
            /// </summary>
            internal Rules() { }
         }


         /// <summary>
         /// Internal model for the business properties for <see cref="Report"/>.
         /// </summary>
         public abstract class Properties : 
            VALNOTEC.ProPricer.Model.General.Report.Properties
         {
            /// <summary>
            /// Internal constructor, so property sets cannot be derived outside this assembly.
            /// </summary>
            internal Properties() { }
         }


         #endregion Inner Classes
      }


   }


}
