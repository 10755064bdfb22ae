/*
 * Writes the same PBS hierarchy as ImportPBSHelper, but into an ImportFullDataStorage, and builds
 * CESummaryFieldValue objects from ProPricer summary values. AddPBS adds a title after recursively
 * adding its parents. With roll-up, text is split into a prefix chain that is added root first.
 * Any other value becomes one top-level entry carrying sow, boe and their attachments.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.BELROTIX.PP9WebAPI.Import;
using VALNOTEC.BELROTIX.PP9WebAPI.Services;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.BELROTIX.PP9WebAPI.Import.Model.ImportFullProposal;
using VALNOTEC.BELROTIX.PP9WebAPI.Import.DTOs;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Import
{
    public static class ImportProposalHelper
    {
        /// <summary>
        /// An empty value throws InvalidOperationException, and so does createRollUp with a type
        /// other than title or text. Both checks come before the null-storage check.
        /// </summary>
        public static PBSDTO AddPBS(CESummaryFieldValue value, ImportFullDataStorage storage, bool createRollUp = false, 
            int rollUpStep = 1, bool isNumericSort = true, string sow = "", string boe = "", IEnumerable<PBSAttachmentDTO> sowAttachments = null, IEnumerable<PBSAttachmentDTO> boeAttachments = null)
        {
            if (!value.HasValue)
            {
                throw new InvalidOperationException();
            }
            if (value.Type != CESummaryFieldValueType.Title && value.Type != CESummaryFieldValueType.Text && createRollUp)
            {
                throw new InvalidOperationException();
            }
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));

            if (value.Type == CESummaryFieldValueType.Title)
            {
                PBSDTO parent = null;
                var titleValue = value.Title;
                if (titleValue.ParentTitle != null)
                {
                    // The parents are added first, with default arguments, so the levels grow by
                    // one from the topmost title at 0. A title never uses the roll-up, sow, boe or
                    // attachment parameters.
                    parent = AddPBS(new CESummaryFieldValue(titleValue.ParentTitle), storage);
                }
                var level = titleValue.ParentTitle == null ? (byte)0 : (byte)(parent.Level + 1);
            
                return storage.AddPBS(titleValue.Name, titleValue.Description, parent?.Id, level);
            }

            if (value.Type == CESummaryFieldValueType.Text && createRollUp)
            {
                return ProcessValue(value.ToString(), value.Description, storage, rollUpStep, isNumericSort);
            }

            // This is the path for standard values, numbers, dates and text without roll-up. It is
            // always level 0 with no parent, and the description is null except for standard
            // values.
            return storage.AddPBS(value.ToString(), value.Description, null, 0, sow, boe, sowAttachments, boeAttachments);
        }

        /// <summary>
        /// Number and Date read .Value, and a date loses its time of day through .Date; an
        /// unrecognised Type throws InvalidCastException.
        /// </summary>
        public static CESummaryFieldValue CreateCESummaryFieldValueFrom(VALNOTEC.ProPricer.Model.General.SummaryFieldValue fieldValue)
        {
            switch (fieldValue.Type)
            {
                case SummaryFieldValueType.Empty:
                    return CESummaryFieldValue.Empty;
                case SummaryFieldValueType.Title:
                    return new CESummaryFieldValue(new CETitle(fieldValue.Title));
                case SummaryFieldValueType.StandardValue:
                    return new CESummaryFieldValue(new CESummaryFieldStandardValue(fieldValue.StandardValue));
                case SummaryFieldValueType.Text:
                    return new CESummaryFieldValue(fieldValue.Text);
                case SummaryFieldValueType.Number:
                    return new CESummaryFieldValue(fieldValue.Number.Value);
                case SummaryFieldValueType.Date:
                    return new CESummaryFieldValue(fieldValue.Date.Value.Date);
                default:
                    throw new InvalidCastException();
            }
        }

        /// <summary>
        /// The array runs from the full text to the shortest prefix, so the loop runs backwards:
        /// the shortest prefix becomes the level-0 root, each longer prefix hangs under the entry
        /// just added, and the full text's entry is returned.
        /// </summary>
        private static PBSDTO ProcessValue(string valueText, string description, ImportFullDataStorage storage, int rollUpStep, bool isNumericSort)
        {
            var rollupValues = RollupValue(valueText, rollUpStep, isNumericSort).ToArray();
            PBSDTO parent = null;
            for (int i = rollupValues.Length - 1; i >= 0; i--)
            {
                var rollupValue = rollupValues[i];
                var level = i == rollupValues.Length - 1 ? (byte)0 : (byte)(parent.Level + 1);
                parent = storage.AddPBS(rollupValue, description, parent?.Id, level);
            }
            return parent;
        }

        private static IEnumerable<string> RollupValue(string value, int rollUpStep, bool isNumericSort)
        {
            if (!isNumericSort)
                return RollupAlphabeticValue(value, rollUpStep);
            return RollupNumericValue(value, rollUpStep);
        }

        /// <summary>
        /// Shortens by rollUpStep characters per level and trims trailing spaces. With step 3,
        /// "ABCDEFG" yields ABCDEFG, ABCD, A. The inner while steps past cuts that trimming would
        /// make equal to the previous prefix.
        /// </summary>
        private static IEnumerable<string> RollupAlphabeticValue(string value, int rollUpStep)
        {
            int lastIdx = value.Length;
            var rollupValue = value;

            while (true)
            {
                yield return rollupValue;

                while (lastIdx >= rollupValue.Length)
                {
                    lastIdx -= rollUpStep;
                }

                if (lastIdx <= 0)
                {
                    yield break;
                }

                rollupValue = value.Substring(0, lastIdx).TrimEnd();
            }
        }

        /// <summary>
        /// Each level removes rollUpStep trailing dot segments, searching backwards for '.' from
        /// just before the previous cut. "10.20.30" with step 1 yields 10.20.30, 10.20, 10. If the
        /// dots run out partway through a step, the sequence ends without a shorter prefix, so step
        /// 2 yields only 10.20.30 and 10.
        /// </summary>
        private static IEnumerable<string> RollupNumericValue(string value, int rollUpStep)
        {
            int lastIdx = value.Length;
            var rollupValue = value;

            while (true)
            {
                yield return rollupValue;

                for (int i = 0; i < rollUpStep; i++)
                {
                    lastIdx = value.LastIndexOf('.', lastIdx - 1);
                    if (lastIdx <= 0)
                    {
                        yield break;
                    }
                }

                if (lastIdx <= 0)
                {
                    yield break;
                }

                rollupValue = value.Substring(0, lastIdx).TrimEnd();
            }
        }
    }
}
