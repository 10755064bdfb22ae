#region Using Directives


using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;

#endregion


namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
   public abstract partial class Report<
      TCollection, TObject>
   {


      /// <summary>
      /// BMManager base class for Report.
      /// </summary>
      internal abstract class BMManager :
         BusinessEntity<
            Workspace, TCollection, TObject,
            VALNOTEC.ProPricer.Data.Core.DTO.ReportData,
            VALNOTEC.ProPricer.Model.Core.DataBuffers.ReportDataBuffer,
            BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.ReportDataBuffer>>.BMManager
      {


         #region Constructors

         /// <summary>
         /// Protected because the manager is abstract; each report kind supplies the field that
         /// holds its own collection.
         /// </summary>
         protected BMManager() { }

         #endregion Constructors


         #region Properties (AutogenBMManagerPropertiesCode)

         /// <summary>
         /// The parent manager for this manager.
         /// </summary>
         internal new VALNOTEC.ProPricer.Model.Core.Managers.SystemEntityManager ParentManager
         {
            get
            {
               // The cast assumes this manager is always registered under a SystemEntityManager;
               // any other parent throws InvalidCastException here.
               return (VALNOTEC.ProPricer.Model.Core.Managers.SystemEntityManager)
                  base.ParentManager;
            }
         }


         /// <summary>
         /// The business object manager for the entity class.
         /// </summary>
         internal VALNOTEC.ProPricer.Model.Core.Managers.ReportManager BaseManager
         {
            get { return this.ParentManager.Report; }
         }


         #endregion Properties


         #region GetCollection Methods (AutogenBMManagerGetCollectionCode)

         /// <summary>
         /// Gets the collection reference of the specified container in the parent by <see
         /// cref="GetCollectionValue(Workspace)"/>.
         /// </summary>
         protected abstract ref TCollection GetCollectionRef(
            ReportCollection container);


         /// <summary>
         /// Returns the current collection value for the specified parent.
         /// </summary>
         protected sealed override TCollection GetCollectionValue(Workspace parent)
         {
            // Reads the field, not the Reports property, so that asking for a value never creates
            // the container; an absent container yields null.
            ReportCollection container = parent.reports;
            return container == null ? null : this.GetCollectionRef(container);
         }


         /// <summary>
         /// Sets the specified value for the current business collection.
         /// </summary>
         protected sealed override void SetCollectionValue(Workspace parent, TCollection value)
         {
            // A non-null value goes through Reports, which may create the container so the value
            // can be stored; clearing to null uses the field and does nothing when no container
            // exists.
            ReportCollection container =
               value != null ?
               parent.Reports :
               parent.reports;
            if (container != null)
               this.GetCollectionRef(container) = value;
         }


         #endregion GetCollection Methods


         #region Load Methods (AutogenBMManagerLoadCode)

         /// <summary>
         /// Loads the entire collection for the specified target collection.
         /// </summary>
         internal sealed override void LoadCollection(TCollection target)
         {
         }


         #endregion Load Methods
      }


   }


}
