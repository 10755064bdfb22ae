/*
 * Buffers an archive job's selection settings, together with what to do about existing files and a
 * bit set of archive options. Option bits are tested and changed through a get/set pair. New
 * buffers get defaults after the selection base is initialized. Content moves both ways between
 * the buffer and an ArchiveJobData transfer object, and each step runs the selection base first.
 * The overrides that take the base selection types cast to the archive types, so an argument of
 * another non-null type throws InvalidCastException.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    public sealed class ArchiveJobDataBuffer : SelectionDataBuffer
    {
        #region fields

        internal ExistingFileAction ExistingFileAction;
        /// <summary>
        /// Flags field: a single value can hold several option bits at once.
        /// </summary>
        internal ProposalDataArchiveOptions Options;

        #endregion

        #region property access methods

        /// <summary>
        /// Returns true when any bit of item is set in Options, so for a multi-bit item one
        /// matching bit is enough.
        /// </summary>
        internal bool GetOption(ProposalDataArchiveOptions item)
        {
            return (Options & item) != 0;
        }

        /// <summary>
        /// Sets or clears only the bits in item. Clearing IncludeFolders, for example, leaves every
        /// other option bit as it was.
        /// </summary>
        internal void SetOption(ProposalDataArchiveOptions item, bool value)
        {
            if (value)
                Options |= item;
            else
                Options &= ~item;
        }

        #endregion

        #region constructor

        internal ArchiveJobDataBuffer() {}

        #endregion

        #region data buffer implementation

        /// <summary>
        /// The base defaults come first. A new job then overwrites existing files and has
        /// IncludeFolders as its only option bit.
        /// </summary>
        internal override void InitializeNew()
        {
            base.InitializeNew();

            ExistingFileAction = ExistingFileAction.Overwrite;
            Options = ProposalDataArchiveOptions.IncludeFolders;
        }

        #endregion

        #region data transfer

        /// <summary>
        /// Casts and forwards to the typed overload. Any other non-null SelectionData type throws
        /// InvalidCastException.
        /// </summary>
        internal override void UpdateContent(SelectionData source)
        {
            UpdateContent((ArchiveJobData)source);
        }

        internal void UpdateContent(ArchiveJobData source)
        {
            // The selection content is copied before the archive-specific fields.
            base.UpdateContent(source);

            ExistingFileAction = source.ExistingFileAction;
            Options = source.Options;
        }

        /// <summary>
        /// Casts the target to ArchiveJobData so the typed overload can also write the archive
        /// fields.
        /// </summary>
        internal override void PushContent(SelectionData target)
        {
            PushContent((ArchiveJobData)target);
        }

        internal void PushContent(ArchiveJobData target)
        {
            base.PushContent(target);

            target.ExistingFileAction = ExistingFileAction;
            target.Options = Options;
        }

        internal override bool DataEquals(SelectionDataBuffer other)
        {
            return DataEquals((ArchiveJobDataBuffer)other);
        }

        /// <summary>
        /// The buffers are equal only if the base selection data, the file action and the whole
        /// option bit set all match.
        /// </summary>
        internal bool DataEquals(ArchiveJobDataBuffer other)
        {
            return base.DataEquals(other) &&
                ExistingFileAction == other.ExistingFileAction &&
                Options == other.Options;
        }

        #endregion
    }
}
