/*
 * Holds imported destinations in insertion order and finds them by Id.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public sealed class DestinationInfoCollection
    {
        private IList<DestinationInfo> items;

        public DestinationInfoCollection()
        {
            items = new List<DestinationInfo>();
        }

        public void Add(Guid id, string name, string description)
        {
            var info = DestinationInfo.Factory.Create(id, name, description);
            items.Add(info);
        }

        public DestinationInfo Find(Guid id)
        {
            return items.FirstOrDefault(r => r.Id == id);
        }

        /// <summary>
        /// Hands out the internal list itself, so callers can add or remove destinations directly,
        /// without the name check in Add.
        /// </summary>
        public IList<DestinationInfo> GetDestinations()
        {
            return items;
        }

        public int Count
        {
            get { return items.Count; }
        }
    }
}
