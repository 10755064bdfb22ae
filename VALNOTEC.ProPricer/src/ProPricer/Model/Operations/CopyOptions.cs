/*
 * Holds the option objects that pick what a copy brings over, plus helpers that read a
 * TaskCopyOperation and accept a null operation as a plain copy. The resource-set and
 * work-schedule table options each carry an element filter and a flag for copying elements.
 * TaskCopyOptions holds one flag per kind of task content and the rule for duplicate resources.
 * With a null operation, the CopyUtils extensions do the following: the context check runs
 * directly, target names stay unchanged, actuals are kept, and combining periods, appending
 * elements and subtractive merging are all off.
 */
using System;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Operations
{
    public class ResourceSetTableCopyOptions : CopyOptions
    {
        public static readonly ResourceSetTableCopyOptions Default = new ResourceSetTableCopyOptions();
        public Func<ResourceSetTableElement, bool> ElementFilter;

        public bool Elements = true;
    }

    public class WorkScheduleTableCopyOptions : CopyOptions
    {
        public static readonly WorkScheduleTableCopyOptions Default = new WorkScheduleTableCopyOptions();
        public Func<WorkScheduleTableElement, bool> ElementFilter;

        public bool Elements = true;
    }

    internal static class CopyUtils
    {
        /// <summary>
        /// With no operation, source and target must share a component context, which
        /// EnsureSameComponentContext checks. The result is true in that case, or when the
        /// operation copies within the same proposal.
        /// </summary>
        internal static bool EnsureCorrectContext<TObject>(this TaskCopyOperation operation, TObject source, TObject target)
            where TObject : ICoreObject
        {
            if (operation == null)
                source.EnsureSameComponentContext(target);

            return operation == null || operation.SameProposal;
        }

        internal static bool CombinePeriods(this TaskCopyOperation operation)
        {
            if (operation == null)
                return false;

            return operation.CombinePeriods;
        }

        internal static bool AppendElements(this TaskCopyOperation operation)
        {
            if (operation == null)
                return false;

            return operation.AppendElements;
        }

        internal static string GetTargetElementName(this TaskCopyOperation operation, string targetName, Func<string, bool> isUnique)
        {
            if (operation == null)
                return targetName;

            return operation.GetTargetElementNameCore(targetName, isUnique);
        }

        internal static bool KeepActuals(this TaskCopyOperation operation)
        {
            if (operation == null)
                return true;

            return operation.KeepActuals;
        }

        /// <summary>
        /// A spread factor of exactly -1 marks a subtractive merge. Any other value, such as 1 or
        /// -0.5, or a null operation, gives false.
        /// </summary>
        internal static bool SubtractiveMerge(this TaskCopyOperation operation)
        {
            if (operation == null)
                return false;

            return operation.SpreadFactor == -1D;
        }
    }

    public sealed class TaskCopyOptions : CopyOptions
    {
        /// <summary>
        /// True when at least one content flag is set. AnyRateDependent leaves out Content, SOW,
        /// BOE and Notes.
        /// </summary>
        public bool Any() { return Content || Resource || Activity || Formula || Travel || SOW || BOE || Notes || Material || Groups || ResourceSet; }
        public bool AnyRateDependent() { return Resource || Activity || Formula || Travel || Material || Groups || ResourceSet; }
        public TaskCopyResourceDuplicateOption ResourceDuplicateOption
        {
            get { return resourceDuplicateOption; }
            set
            {
                // Rejects values outside the enum, such as an integer cast to it, with
                // InvalidCastException.
                if (!Enum.IsDefined(typeof(TaskCopyResourceDuplicateOption), value))
                    throw new InvalidCastException();

                resourceDuplicateOption = value;
            }
        }

        /// <summary>
        /// True only when resources are copied without Content: Content false with Resource true
        /// gives true, and Content true gives false whatever Resource is.
        /// </summary>
        public bool ResourceDuplicateOptionAllowed { get { return !Content && Resource; } }

        public bool Resource = true;
        public bool Activity = true;
        public bool Formula = true;
        public bool Travel = true;
        public bool SOW = true;
        public bool BOE = true;
        public bool Notes = true;
        public bool Material = true;
        public bool Groups = true;
        public bool ResourceSet = true;

        private TaskCopyResourceDuplicateOption resourceDuplicateOption = TaskCopyResourceDuplicateOption.Overwrite;

        internal void Clear() { SetOptions(false); }
        internal void SetAll() { SetOptions(true); }
        private void SetOptions(Boolean value) { Content = Resource = Activity = Formula = Travel = SOW = BOE = Notes = Material = Groups = ResourceSet = value; }

        /// <summary>
        /// A single shared instance, so changing its fields changes what every user of Default
        /// sees.
        /// </summary>
        public static readonly TaskCopyOptions Default = new TaskCopyOptions();
    }
}
