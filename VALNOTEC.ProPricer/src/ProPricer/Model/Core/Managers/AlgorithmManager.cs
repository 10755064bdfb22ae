/*
 * Keeps the algorithms of a library in step with the server and with change notices. Initialize
 * registers this manager with the root manager twice: first as the current-table service for
 * algorithms, then, through OnInitialize, as the algorithm-change service. After the base load,
 * LoadCollection asks the server which algorithm is current and marks it in the collection.
 * SetCurrentTable does the same for ids that arrive later. ChangeAlgorithm passes change info on
 * to the matching loaded algorithm.
 */
using VALNOTEC.Core ;
using VALNOTEC.ProPricer ;
using VALNOTEC.ProPricer.Model ;
using VALNOTEC.ProPricer.Model.Core ;
using VALNOTEC.ProPricer.Model.Core.EntityModels ;
using VALNOTEC.ProPricer.Model.Core.DataBuffers ;
using VALNOTEC.ProPricer.Model.Core.EditContexts ;
using VALNOTEC.ProPricer.Data ;
using VALNOTEC.ProPricer.Data.Core ;
using VALNOTEC.ProPricer.Data.Core.DTO ;
using static VALNOTEC.ProPricer.Data.Core.ServerCommand ;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    /// <summary>
    /// Library is the parent entity, and the algorithm collection is held in the library's
    /// algorithms field, read and written through GetCollectionValue and SetCollectionValue.
    /// </summary>
    internal sealed class AlgorithmManager : BusinessEntity<Library, AlgorithmCollection, Algorithm, AlgorithmData, AlgorithmDataBuffer, BOEditContext<AlgorithmDataBuffer>>.BMManager, ICurrentTableModificationService<Algorithm>, IDataService, IAlgorithmChangeModificationService
    {
        private AlgorithmManager()
        {
        }

        /// <summary>
        /// Инициализирует объект.
        /// </summary>
        /// <see cref="Subordinated%20Controller%20Infrastructure.chm::/working_with_controllers/initializing_controllers.htm">Инициализация контроллера</see>
        protected override void Initialize()
        {
            base.Initialize();

            // Base initialization has already run at this point, so the root manager receives this
            // instance only after the base setup.
            RootManager.RegisterModificationService<ICurrentTableModificationService<Algorithm>>(this);
            OnInitialize();
        }

        private void OnInitialize()
        {
            RootManager.RegisterModificationService<IAlgorithmChangeModificationService>(this);
        }

        internal override void LoadCollection(AlgorithmCollection target)
        {
            base.LoadCollection(target);
            // The server is queried for a current algorithm only when the collection reports that
            // it supports one; otherwise the collection is loaded without a current item.
            if (target.SupportsCurrent())
            {
                GetCurrentTable<Algorithm> command = new GetCurrentTable<Algorithm>();
                DataManager.ExecuteServerCommand(command);
                // An empty result means the server names no current algorithm, and the current
                // item is then left unchanged.
                if (command.Result.HasValue)
                {
                    target.UpdateCurrent(Resolve(command.Result.Value));
                }
            }
        }

        void ICurrentTableModificationService<Algorithm>.SetCurrentTable(EntityId? tableId)
        {
            AlgorithmCollection collection = GetCollection(Context.Library);
            // A null id passes null to UpdateCurrent, which clears the current algorithm;
            // otherwise whatever Find returns for that id among the loaded algorithms is used.
            Algorithm algorithm = tableId != null ? Find((EntityId)tableId) : null;
            collection.UpdateCurrent(algorithm);
        }

        protected override AlgorithmCollection GetCollectionValue(Library parent)
        {
            return parent.algorithms;
        }

        protected override void SetCollectionValue(Library parent, AlgorithmCollection value)
        {
            parent.algorithms = value;
        }

        void IAlgorithmChangeModificationService.ChangeAlgorithm(AlgorithmChangeInfo info)
        {
            Algorithm algorithm = Find(info.Algorithm.Id);
            // Change info for an algorithm that Find does not return is ignored without error.
            if (algorithm != null)
            {
                algorithm.OnChanged(info);
            }
        }
    }
}
