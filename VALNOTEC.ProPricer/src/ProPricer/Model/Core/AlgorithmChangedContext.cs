/*
 * Carries an AlgorithmChangeInfo, fixed at construction, together with buffers for changed core
 * objects and for burden rates, caps and values during an algorithm change.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;

namespace VALNOTEC.ProPricer.Model.Core {
    internal sealed class AlgorithmChangedContext {
        /// <summary>
        /// This class never assigns the buffer fields, so callers must set changedObjects before
        /// AddChangedObject is used.
        /// </summary>
        internal DequeBuffer<CoreObject> changedObjects;
        internal BurdenRateBuffer burdenRateBuffer;
        internal BurdenCapBuffer burdenCapBuffer;
        internal MapBuffer<int, double> burdenBuffer;

        internal AlgorithmChangedContext(AlgorithmChangeInfo info) {
            this.Info = info;
        }

        internal AlgorithmChangeInfo Info {
            get;
        }

        internal void AddChangedObject(CoreObject item) {
            this.changedObjects.Add(item);
        }
    }
}
