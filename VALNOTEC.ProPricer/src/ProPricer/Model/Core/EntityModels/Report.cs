/*
 * Generic root for report entities that ties a collection type and an object type together through
 * self-referencing constraints, so the nested collection, manager and object parts all work with
 * the same pair. Their report type comes from the descriptor for TObject.
 */
#region Using Directives


using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;

#endregion


namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
   /// <summary>
   /// Core unique named entity class for Report.
   /// </summary>
   public abstract partial class Report<
      TCollection, TObject> :
      UniqueNamedEntity<
         Workspace, TCollection, TObject,
         VALNOTEC.ProPricer.Data.Core.DTO.ReportData,
         VALNOTEC.ProPricer.Model.Core.DataBuffers.ReportDataBuffer,
         BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.ReportDataBuffer>>

      where
         TCollection : Report<TCollection, TObject>.BMCollection where
         TObject : Report<TCollection, TObject>.BMObject
   {


      #region Constructors (AutogenReportClassInternalConstructorCode)

      /// <summary>
      /// Internal, so report entity types can derive from this one only within the same assembly.
      /// </summary>
      internal Report() { }

      #endregion Constructors


      #region Other Members (AutogenBOClassOtherEntityCode)

      /// <summary>
      /// The report type of the business object class.
      /// </summary>
      private static VALNOTEC.ProPricer.Data.ReportType EntityType
      {
         // Resolved for each closed generic type, pushed into ReportData and used to choose
         // between batch and regular reports when checking name uniqueness.
         get { return VALNOTEC.ProPricer.Model.General.ReportEntityDescriptor<TObject>.EntityType; }
      }


      #endregion Other Members
   }


}
