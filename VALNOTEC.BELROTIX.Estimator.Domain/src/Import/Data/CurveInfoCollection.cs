/*
 * Collects imported curves in insertion order and finds them by Id.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public sealed class CurveInfoCollection
    {
        private IList<CurveInfo> items;

        public CurveInfoCollection()
        {
            items = new List<CurveInfo>();
        }

        public void Add(Guid id, string name, string description, string type, double[] weights)
        {
            var info = CurveInfo.Factory.Create(id, name, description, type, weights);
            items.Add(info);
        }

        /// <summary>
        /// Takes a nullable Id so an optional curve reference can be passed directly. A null Id
        /// returns null without searching, and an unknown Id also yields null.
        /// </summary>
        public CurveInfo Find(Guid? id)
        {
            if (id == null) return null;
            return items.FirstOrDefault(c => c.Id == id);
        }

        public int Count
        {
            get { return items.Count; }
        }
    }
}
