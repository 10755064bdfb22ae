/*
 * Holds the AlgorithmInfo given at construction and exposes it read-only through Info, for use as
 * an EditClient.
 */
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model.Core {
    internal sealed class AlgorithmAddContext : EditClient {
        private AlgorithmInfo info;

        public AlgorithmAddContext(AlgorithmInfo info) {
            this.info = info;
        }

        public AlgorithmInfo Info {
            get {
                return this.info;
            }
        }
    }
}
