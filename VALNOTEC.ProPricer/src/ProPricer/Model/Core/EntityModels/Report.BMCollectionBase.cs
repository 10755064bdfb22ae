#region Using Directives


using System.Linq;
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
      /// Public base class for the business collection of Report.
      /// </summary>
      public abstract class BMCollectionBase :
         UniqueNamedEntity<
            Workspace, TCollection, TObject,
            VALNOTEC.ProPricer.Data.Core.DTO.ReportData,
            VALNOTEC.ProPricer.Model.Core.DataBuffers.ReportDataBuffer,
            BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.ReportDataBuffer>>.BMCollection,
         VALNOTEC.ProPricer.Model.General.IReportCollection<TObject>
      {


         #region Constructors (AutogenBMCollectionBaseBMCollectionBaseInternalConstructorCode)

         /// <summary>
         /// Internal so that collections can only be derived inside this assembly, through
         /// BMCollection.
         /// </summary>
         internal BMCollectionBase() { }

         #endregion Constructors


         #region Properties (UniqueNamedEntityBMCollectionBaseDefaultPropertiesCode)

         /// <summary>
         /// The manager for the business entity.
         /// </summary>
         internal new Report<TCollection, TObject>.BMManager Manager
         {
            get
            {
               // The cast holds only when the manager was created as a Report manager of the same
               // TCollection and TObject.
               return (Report<TCollection, TObject>.BMManager)base.Manager;
            }
         }


         /// <summary>
         /// The report entity type of the root object.
         /// </summary>
         VALNOTEC.ProPricer.Data.ReportType IReportCollection<TObject>.ReportType
         {
            get { return Report<TCollection, TObject>.EntityType; }
         }


         #endregion Properties


         #region CoreComponent Members

         /// <summary>
         /// Gets the component representing the pin target.
         /// </summary>
         protected override VALNOTEC.ProPricer.Model.General.CoreComponent
            GetOpenManager()
         {
            // Pinning goes through the Reports property, which may create the shared container, so
            // it stays alive while this collection is pinned.
            return this.Parent.Reports;
         }


         /// <summary>
         /// Gets the component representing the unpin target.
         /// </summary>
         protected override VALNOTEC.ProPricer.Model.General.CoreComponent
            GetCloseManager()
         {
            // Unpinning reads the field so that releasing never creates a container just to unpin
            // it; SafeUnpin is handed a value that may be null.
            return this.Parent.reports;
         }


         /// <summary>
         /// Performs additional processing when the object is pinned.
         /// </summary>
         protected sealed override void OnPinned()
         {
            this.GetOpenManager()
               .Pin();
         }


         /// <summary>
         /// Performs additional processing when the object is released from the pinned state.
         /// </summary>
         protected sealed override void OnUnpinned()
         {
            // Pins the shared reports container while this collection is pinned; unpinning goes
            // through GetCloseManager.
            CoreComponent.SafeUnpin(this.GetCloseManager());
         }


         /// <summary>
         /// Determines validation state applicable to the current object.
         /// </summary>
         /// <param name="flags">The flags currently set.
         /// </param>
         /// <returns>A flag that indicates the current state.
         /// </returns>
         internal override VALNOTEC.ProPricer.Model.General.StateFlags GetStateFlags(
            VALNOTEC.ProPricer.Model.General.StateFlags flags)
         {
            StateFlags f = base.GetStateFlags(flags);
            // The Loaded bit is taken from the shared reports container when it exists, so this
            // collection counts as loaded exactly when the container does; the other bits are kept
            // from the base.
            if ((flags & StateFlags.Loaded) != 0)
            {
               ReportCollection others = this.Parent.reports;
               if (others != null)
               {
                  f = (f & ~StateFlags.Loaded) | (others.GetStateFlags(StateFlags.Loaded));
               }
            }
            return f;
         }


         #endregion CoreComponent Members


         #region ICoreCollection Members

         /// <summary>
         /// Performs additional processes when the collection is changed.
         /// </summary>
         protected override void OnChanged(CoreCollectionChangedEventArgs e)
         {
            base.OnChanged(e);
            // During disposal the shared container is not told of changes; outside disposal it is
            // told only when it has already been created.
            if (!this.StateIs(StateFlags.Disposing))
            {
               ReportCollection others = this.Parent.reports;
               if (others != null)
                  others.ContentChanged(e);
            }
         }


         /// <summary>
         /// Performs processing when this object has been initialized.
         /// </summary>
         protected override void OnInitialize()
         {
         }


         #endregion ICoreCollection Members
      }


   }


}
