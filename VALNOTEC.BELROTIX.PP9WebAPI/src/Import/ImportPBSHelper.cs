/*
 * Turns an import summary-field value into PBS entries in an ImportDataStorage, and converts
 * ProPricer SummaryFieldValue objects into CESummaryFieldValue. AddPBS handles three cases. A
 * title is added below its ancestors, which are added first by recursion. Text with roll-up
 * enabled is split into ever-shorter prefixes, which are added root first. Anything else becomes a
 * single level-0 entry that carries the sow and boe text and attachments.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.BELROTIX.PP9WebAPI.Import;
using VALNOTEC.BELROTIX.PP9WebAPI.Services;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.BELROTIX.PP9WebAPI.Import.Model;
using VALNOTEC.BELROTIX.PP9WebAPI.Import.DTOs;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Import
{
    public static class ImportPBSHelper
    {
        /// <summary>
        /// The checks run in this order: a value with nothing stored, or createRollUp on anything
        /// but a title or text, throws InvalidOperationException; only after that does a null
        /// storage throw ArgumentNullException.
        /// </summary>
        public static PBSDTO AddPBS(CESummaryFieldValue value, ImportDataStorage storage, bool createRollUp = false, 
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
                    // The recursive call uses default arguments, so a chain A > B > C adds A at
                    // level 0, B at level 1 and C at level 2, each with the Id of the entry above
                    // it. The title branch ignores sow, boe and attachments.
                    parent = AddPBS(new CESummaryFieldValue(titleValue.ParentTitle), storage);
                }
                var level = titleValue.ParentTitle == null ? (byte)0 : (byte)(parent.Level + 1);
            
                return storage.AddPBS(titleValue.Name, titleValue.Description, parent?.Id, level);
            }

            if (value.Type == CESummaryFieldValueType.Text && createRollUp)
            {
                return ProcessValue(value.ToString(), value.Description, storage, rollUpStep, isNumericSort);
            }

            // Standard values, numbers, dates and text without roll-up end up here; only standard
            // values bring a description.
            return storage.AddPBS(value.ToString(), value.Description, null, 0, sow, boe, sowAttachments, boeAttachments);
        }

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
        /// RollupValue yields the full text first and the shortest prefix last, so walking
        /// backwards adds the root at level 0 and each longer prefix one level below the previous
        /// one. The full text is always yielded, so the array is never empty, and the entry
        /// returned is the deepest one.
        /// </summary>
        private static PBSDTO ProcessValue(string valueText, string description, ImportDataStorage storage, int rollUpStep, bool isNumericSort)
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
        /// Cuts rollUpStep characters at a time from the original string and trims trailing spaces;
        /// "ABCDEF" with step 2 yields ABCDEF, ABCD, AB. The inner while keeps cutting until the
        /// cut is shorter than the last trimmed prefix, so "AB CD" with step 1 goes AB C, AB, A
        /// instead of yielding AB twice.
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
