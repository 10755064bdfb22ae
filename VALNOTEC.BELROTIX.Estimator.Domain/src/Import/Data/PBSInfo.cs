/*
 * Models one node of an imported PBS tree, together with a flat list of such nodes. The tree
 * exists only through each node's Parent id, where a null parent marks a root. UpdateParent lets a
 * later step reattach a node once the ids are known. Each node also carries SOW and BOE text plus
 * two attachment lists that are never null. PBSInfoCollection stores nodes as given and finds them
 * by Id.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    /// <summary> Информация о PBS </summary>
    public sealed class PBSInfo : BaseInfo
    {
        /// <summary>
        /// BOE and SOW attachments live in separate lists, and the constructor guarantees both are
        /// non-null.
        /// </summary>
        private PBSAttachmentInfoCollection boeAttachments;
        private PBSAttachmentInfoCollection sowAttachments;
        // methods
        private PBSInfo(Guid id,
            string name,
            string description,
            Guid? parent,
            int level,
            string sow,
            string boe,
            PBSAttachmentInfoCollection sowAttachments,
            PBSAttachmentInfoCollection boeAttachments)
            : base(id)

        {
            Name = name;
            Description = description;
            // Parent and Level are stored as given, and neither is checked against other nodes or
            // against this node's own Id.
            Parent = parent;
            Level = level;
            SOW = sow;
            BOE = boe;
            // A null collection argument becomes an empty one, so callers can add attachments
            // without checking for null.
            this.sowAttachments = sowAttachments ?? new PBSAttachmentInfoCollection();
            this.boeAttachments = boeAttachments ?? new PBSAttachmentInfoCollection();
        }


        // properties
        /// <summary> Наименование </summary>
        public string Name { get; private set; }
        /// <summary> Описание </summary> 
        public string Description { get; private set; }
        /// <summary> Идентификатор родительского ПБС </summary>
        public Guid? Parent { get; private set; }
        /// <summary> 
        /// Уровень
        /// </summary>     
        public int Level { get; private set; }
        /// <summary> SOW </summary> 
        public string SOW { get; private set; }
        /// <summary> BOE </summary> 
        public string BOE { get; private set; }


        public bool IsRoot
        {
            get
            {
                // Any non-null Parent makes the node a non-root, even an id that matches no node
                // in the collection.
                return Parent == null;
            }
        }

        public PBSAttachmentInfoCollection BOEAttachments
        {
            get
            {
                return boeAttachments;
            }
        }

        public PBSAttachmentInfoCollection SOWAttachments
        {
            get
            {
                return sowAttachments;
            }
        }

        public void UpdateParent(Guid id)
        {
            // Guid.Empty is refused. The parameter is a non-nullable Guid, so this method can
            // never turn a child back into a root.
            if (id == Guid.Empty)
            {
                throw new ArgumentException(nameof(id));
            }

            // Assigning the parent the node already has changes nothing.
            if (this.Parent == id)
                return;

            this.Parent = id;
        }

        // factory
        public static class Factory
        {
            // methods
            public static PBSInfo Create(Guid id,
                string name,
                string description,
                Guid? parent,
                int level,
                string sow = null,
                string boe = null,
                PBSAttachmentInfoCollection sowAttachments = null,
                PBSAttachmentInfoCollection boeAttachments = null)
            {
                return new PBSInfo(id, name, description, parent, level, sow, boe, sowAttachments, boeAttachments);
            }
        }
    }

    public sealed class PBSInfoCollection :
      System.Collections.Generic.IEnumerable<PBSInfo>
    {
        private System.Collections.Generic.IList<PBSInfo> items;


        public PBSInfoCollection()
        {
            items = new System.Collections.Generic.List<PBSInfo>();
        }


        // properties
        public int Count
        {
            get
            {
                return items.Count;
            }
        }

        public void Add(PBSInfo item)
        {
            items.Add(item);
        }

        public PBSInfo Find(Guid id)
        {
            // Returns the first node with the given Id, or null. Add does not reject duplicate
            // Ids.
            return items.FirstOrDefault(p => p.Id == id);
        }

        public bool Contains(PBSInfo info)
        {
            // Compares nodes with Equals rather than matching on Id.
            return items.Contains(info);
        }


        // IEnumerable methods
        public System.Collections.Generic.IEnumerator<PBSInfo>
          GetEnumerator()
        {
            return items.GetEnumerator();
        }

        // IEnumerable.IEnumerable methods
        System.Collections.IEnumerator
          System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
