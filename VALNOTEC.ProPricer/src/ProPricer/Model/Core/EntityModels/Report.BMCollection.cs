/*
 * Declares the abstract report collection that Report requires as its TCollection type. All
 * behaviour comes from BMCollectionBase; this layer only restates the IReportCollection<TObject>
 * contract.
 */
#region Using Directives


using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;

#endregion


namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
   public abstract partial class Report<
      TCollection, TObject>
   {


      /// <summary>
      /// Contains the business collection of Report.
      /// </summary>
      public abstract class BMCollection :
         Report<TCollection, TObject>.BMCollectionBase,
         VALNOTEC.ProPricer.Model.General.IReportCollection<TObject>
      {


         #region Constructors (AutogenBMCollectionBMCollectionInternalConstructorCode)

         /// <summary>
         /// Internal, so collection types can derive from this one only within the same assembly.
         /// </summary>
         internal BMCollection() { }

         #endregion Constructors
      }


   }


}
