/*
 * Expands one template resource-grouping header band into one nested group header per selected
 * resource field, with matching total footers, and configures the lookup of a task-grouping
 * parameter. Process reads the keys held in the ResourceGrouping parameter and resolves each one
 * to a data field name through the parameter's runtime data. It shifts existing group band levels
 * to make room, then builds the bands from the outermost grouping inward, cloning template labels
 * and sub-bands into each. The template header and total footer are removed at the end, and all
 * band changes happen between one BeginInit/EndInit pair on the report.
 * TaskGroupingParameterConfigurator separately turns the TaskGrouping parameter into a string
 * lookup over task custom fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Task = System.Threading.Tasks.Task;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Serializing.Helpers;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using static VALNOTEC.BELROTIX.Estimator.Reports.ReportItemDefinitions;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Parameters;
using VALNOTEC.BELROTIX.Reports.Processing;
using VALNOTEC.BELROTIX.Reports.Utils;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Parameters
{
    /// <summary>
    /// Report processor that replaces the band tagged for resource grouping with one group header
    /// per resolved grouping field. It keeps no per-report state, so only the two serialization
    /// helpers persist between calls.
    /// </summary>
    public class ResourceGroupingReportProcessor : IReportProcessor
    {
        /// <summary>
        /// Shared by every clone made in CopyControls: properties are serialized from a template
        /// control and then deserialized onto a fresh instance.
        /// </summary>
        private readonly SerializeHelper Serializer = new SerializeHelper();
        private readonly DeserializeHelper Deserializer = new DeserializeHelper();

        public int ProcessingOrder => 20;

        /// <summary>
        /// Every exit returns OK. With no report, no ResourceGrouping parameter, an empty
        /// selection, no template band or no container, the report is left untouched.
        /// </summary>
        public ReportProcessorResult Process(ReportProcessorContext context)
        {
            XtraReport report = context.Report;
            if (report == null)
                return context.OK();

            var parameter = ParameterHelper.GetByName(report.Parameters, "ResourceGrouping");
            if (parameter == null)
                return context.OK();

            // The raw parameter value is routed through ResourceGroupingParameter so that Items
            // yields the list of selected keys.
            var resourceGroupingParameter = new ResourceGroupingParameter(ParameterDefinitions.ResourceGrouping);
            resourceGroupingParameter.SetValue(parameter.Value);
            var items = resourceGroupingParameter.Items;
            var count = items.Count;
            if (count == 0)
                return context.OK();

            var templateGrouping = GetTemplateGrouping(report);
            if (templateGrouping == null)
                return context.OK();

            var templateLabel = GetLabel(templateGrouping, "ResourceGroupingLabel");
            // New bands are added to the template's parent, and the template is removed from it,
            // so this may be a detail report rather than the root report.
            var reportContainer = templateGrouping.Parent as XtraReportBase;
            if (reportContainer == null)
                return context.OK();

            // The total template must sit in the same container at the same level as the header
            // template; when none is found it is null and no footers are built.
            var templateTotalBand = GetTotalTemplate(reportContainer, templateGrouping.Level);
            var templateTotalLabel = GetLabel(templateTotalBand, "ResourceGroupingTotalLabel");
            // This is optional; when absent, labels get no description suffix.
            var printDescriptionParameter = ParameterHelper.GetByName(report.Parameters, "PrintResourceDescription");

            var dataSource = DataUtils.GetRunTimeData(parameter);
            var keyField = dataSource.Data.Group.GetField("ResourceFieldKey");
            var typeField = dataSource.Data.Group.GetField("ResourceFieldType");
            var nameField = dataSource.Data.Group.GetField("ResourceFieldName");

            // Only the keys that resolve to a field get a band, so only they count as levels.
            count = items.Count(value => { GetFields(dataSource, value, keyField, nameField, typeField, out string field, out _); return field.IsPresent(); });

            // currentLevel starts one above the top level to be used and is decremented before
            // each band. With originalLevel 1 and three resolved keys it starts at 4 and yields
            // levels 3, 2 and 1. In XtraReports a higher group level encloses lower ones, so the
            // first selected key becomes the outermost group and the last one takes the template's
            // own level.
            var originalLevel = templateGrouping.Level;
            var currentLevel = originalLevel + count;

            report.BeginInit();
            // Groups above the template move up by count-1, because the template's slot is reused
            // and count-1 levels are added. With originalLevel 1 and count 3, a band at level 2
            // becomes 4, which sits above the new 3, 2 and 1. With no resolved keys they move down
            // by one, into the template's slot.
            FixBandLevels(reportContainer, originalLevel, count);

            foreach (var value in items)
            {
                GetFields(dataSource, value, keyField, nameField, typeField, out string field, out string fieldDescription);
                // Unresolved keys are skipped before the decrement, so the levels stay contiguous.
                if (!field.IsPresent())
                    continue;

                currentLevel--;

                // This is true only for the final resolved key, which lands on originalLevel and
                // becomes the innermost group.
                var isLast = currentLevel == originalLevel;
                ProcessHeader(templateGrouping, currentLevel, originalLevel, isLast, field, fieldDescription, templateLabel, reportContainer, printDescriptionParameter);
                ProcessTotals(templateTotalBand, isLast, templateTotalLabel, currentLevel, originalLevel, field, reportContainer);
            }

            // The templates are removed only after every clone has been taken from them.
            reportContainer.Bands.Remove(templateGrouping);
            if (templateTotalBand != null)
                reportContainer.Bands.Remove(templateTotalBand);

            report.EndInit();

            return context.OK();
        }

        /// <summary>
        /// Only the innermost header receives copies of the template's other labels and sub-bands.
        /// Outer headers get just the grouping label, in bold, plus a tag built from originalLevel.
        /// </summary>
        private void ProcessHeader(GroupHeaderBand templateGroupBand, int currentLevel, int originalLevel, bool isLast, string field, string fieldDescription, XRLabel templateLabel, XtraReportBase reportContainer, IParameter printDescriptionParameter)
        {
            var currentGroupBand = CreateHeaderBand(templateGroupBand, currentLevel, field, reportContainer);
            ProcessHeaderLabel(currentGroupBand, isLast, templateLabel, field, fieldDescription, printDescriptionParameter);

            if (isLast)
                CopyControls(templateGroupBand, currentGroupBand, templateLabel, isLast, field, fieldDescription, printDescriptionParameter);
            else
                currentGroupBand.Tag = $"BandSignificantSource{originalLevel}";
        }

        /// <summary>
        /// Footers are built only for outer levels. The innermost level gets none here, and the
        /// template footer itself is removed in Process.
        /// </summary>
        private void ProcessTotals(GroupFooterBand templateTotalBand, bool isLast, XRLabel templateTotalLabel, int currentLevel, int originalLevel, string field, XtraReportBase reportContainer)
        {
            if (templateTotalBand == null || isLast)
                return;

            var totalBand = CreateTotalBand(templateTotalBand, currentLevel, field, reportContainer);

            // When the total label lives in a sub-band, CopyControls clones that sub-band and
            // rewrites the tagged label there, so no separate copy is added.
            if (templateTotalLabel != null && !(templateTotalLabel.Parent is SubBand))
            {
                var newTotalLabel = CreateTotalLabel(templateTotalLabel, field);
                totalBand.Controls.Add(newTotalLabel);
            }

            // isTotal hooks BeforeTotalLabelPrint onto data-field labels. The template total label
            // is passed as the exclusion so it is not copied twice.
            CopyControls(templateTotalBand, totalBand, templateTotalLabel, isLast, field, fieldDescription: string.Empty, null, isTotal: true);
        }

        private XRLabel CreateTotalLabel(XRLabel templateTotalLabel, string field)
        {
            var newTotalLabel = CopyFrom(templateTotalLabel);
            ProcessTotalLabel(newTotalLabel, field);
            return newTotalLabel;
        }

        private void ProcessTotalLabel(XRLabel label, string field)
        {
            // For field ResourceClass this gives 'Total ' + [ResourceClass], evaluated when the
            // label prints.
            var expression = @"'Total ' + [" + field + "]";
            label.ExpressionBindings.Add(new ExpressionBinding("BeforePrint", "Text", expression));
        }

        private void ProcessHeaderLabel(GroupHeaderBand currentGroupBand, bool isLast, XRLabel templateLabel, string field, string fieldDescription, IParameter printDescriptionParameter)
        {
            // For the innermost header, a label inside a sub-band is recreated by CopyControls and
            // rewritten by ProcessLabel, so adding one here would duplicate it.
            if (templateLabel?.Parent is SubBand && isLast)
                return;

            if (templateLabel != null)
            {
                var label = CreateLabel(templateLabel, isLast, field, fieldDescription, printDescriptionParameter);
                currentGroupBand.Controls.Add(label);
            }
        }

        /// <summary>
        /// Builds a fresh label from the template's geometry, font and non-Text bindings, then sets
        /// its Text through a print-time expression built from the field.
        /// </summary>
        private XRLabel CreateLabel(XRLabel templateLabel, bool isLast, string field, string fieldDescription, IParameter printDescriptionParameter)
        {
            var label = CopyFrom(templateLabel);
            var expression = "[" + field + "]";

            // The description suffix is added only when the parameter exists and a description
            // field resolved, and it shows only if the parameter is true at print time and the
            // description is non-empty. ResourceType with ResourceDescription yields
            // [ResourceType] + Iif(..., ' - ' + [ResourceDescription], '').
            if (printDescriptionParameter != null && fieldDescription.IsPresent())
            {
                var description = "[" + fieldDescription + "]";
                expression += " + Iif([Parameters].[PrintResourceDescription] == True And Len(" + description + ")> 0, ' - ' + " + description + ",'')";
            }

            // Outer grouping levels are printed in bold to set them apart from the innermost one.
            if (!isLast)
                label.Font = new Font(label.Font, FontStyle.Bold);

            // For ResourceName, conflicted rows get a trailing ' *' and red text, and other rows
            // get black.
            if (field.IsMatch("ResourceName"))
            {
                expression += " + iif([ResourcesConflicted]==True, ' *', '')";
                label.ExpressionBindings.Add(new ExpressionBinding("BeforePrint", "ForeColor", "iif([ResourcesConflicted]==True, 'Red', 'Black')"));
            }

            label.ExpressionBindings.Add(new ExpressionBinding("BeforePrint", "Text", expression));
            return label;
        }

        /// <summary>
        /// Applies the same expression rules as CreateLabel to a label that CopyControls has
        /// already cloned into a sub-band, instead of creating a new label.
        /// </summary>
        private void ProcessLabel(XRLabel label, bool isLast, string field, string fieldDescription, IParameter printDescriptionParameter)
        {
            var expression = "[" + field + "]";

            if (printDescriptionParameter != null && fieldDescription.IsPresent())
            {
                var description = "[" + fieldDescription + "]";
                expression += " + Iif([Parameters].[PrintResourceDescription] == True And Len(" + description + ")> 0, ' - ' + " + description + ",'')";
            }

            if (!isLast)
                label.Font = new Font(label.Font, FontStyle.Bold);

            if (field.IsMatch("ResourceName"))
            {
                expression += " + iif([ResourcesConflicted]==True, ' *', '')";
                label.ExpressionBindings.Add(new ExpressionBinding("BeforePrint", "ForeColor", "iif([ResourcesConflicted]==True, 'Red', 'Black')"));
            }

            label.ExpressionBindings.Add(new ExpressionBinding("BeforePrint", "Text", expression));
        }

        /// <summary>
        /// Only group bands strictly above originalLevel move, so bands at or below the template
        /// keep their levels.
        /// </summary>
        private void FixBandLevels(XtraReportBase reportContainer, int originalLevel, int valuesCount)
        {
            if (reportContainer == null)
                return;

            foreach (var band in reportContainer.Bands)
            {
                if (band is GroupBand groupBand && groupBand.Level > originalLevel)
                    groupBand.Level += valuesCount - 1;
            }
        }

        /// <summary>
        /// Controls are cloned by serializing their properties and deserializing them onto a new
        /// instance of the same type. Only XRLabel children and sub-bands are copied, and
        /// excludeLabel is skipped because the caller has already added a processed copy of it.
        /// </summary>
        private void CopyControls(XRControl templateGroupBand, XRControl currentGroupBand, XRLabel excludeLabel, bool isLast, string fieldName, string fieldDescription, IParameter printDescriptionParameter, bool isTotal = false)
        {
            // Sub-bands can only be attached to a group band; both callers pass a header or footer
            // band here.
            var destGroupBand = currentGroupBand as GroupBand;

            foreach (var subBand in templateGroupBand.AllControls<SubBand>())
            {
                var properties = Serialize(subBand);
                var newSubBand = CreateControl(subBand.GetType()) as SubBand;
                Deserialize(newSubBand, properties);
                destGroupBand.SubBands.Add(newSubBand);

                // Inside cloned sub-bands, labels are matched by exact tag text rather than by
                // IsMatch as elsewhere.
                foreach (var label in newSubBand.AllControls<XRLabel>())
                {
                    if (isTotal && IsDataField(label))
                        label.BeforePrint += BeforeTotalLabelPrint;

                    if (label.Tag.ToString() == "ResourceGroupingLabel")
                        ProcessLabel(label, isLast, fieldName, fieldDescription, printDescriptionParameter);

                    if (label.Tag.ToString() == "ResourceGroupingTotalLabel")
                        ProcessTotalLabel(label, fieldName);
                }
            }

            // Only direct children are walked here, because sub-band contents were cloned above.
            foreach (var control in templateGroupBand.Controls)
            {
                var templateLabel = control as XRLabel;
                if (templateLabel != null && templateLabel != excludeLabel)
                {
                    var properties = Serialize(control);
                    var newControl = CreateControl(control.GetType());
                    Deserialize(newControl, properties);
                    if (isTotal && IsDataField(newControl))
                        newControl.BeforePrint += BeforeTotalLabelPrint;

                    currentGroupBand.Controls.Add(newControl);
                }
            }
        }

        /// <summary>
        /// Returns false for a null control or null tag. Otherwise DataUtils decides from the tag
        /// text.
        /// </summary>
        private bool IsDataField(XRControl control)
        {
            if (control == null || control.Tag == null)
                return false;

            return DataUtils.IsDataField(control.Tag.ToString());
        }

        /// <summary>
        /// Uses default layout options so that Serialize and Deserialize agree on which properties
        /// round-trip.
        /// </summary>
        private IXtraPropertyCollection Serialize(object source)
        {
            return Serializer.SerializeObject(source, new OptionsLayoutBase());
        }

        private void Deserialize(object target, IXtraPropertyCollection source)
        {
            Deserializer.DeserializeObject(target, source, new OptionsLayoutBase());
        }

        /// <summary>
        /// The control type needs a public parameterless constructor, or Activator.CreateInstance
        /// throws.
        /// </summary>
        private XRControl CreateControl(Type type)
        {
            return Activator.CreateInstance(type) as XRControl;
        }

        private GroupHeaderBand GetTemplateGrouping(XtraReportBase report)
        {
            if (report == null)
                return null;

            var templateBands = report.AllControls<GroupHeaderBand>();
            if (templateBands == null)
                return null;

            // Only the first header whose tag matches the ResourceGrouping constant is used as the
            // template.
            return templateBands.FirstOrDefault(g => g.Tag.ToString().IsMatch(ReportConstants.ParameterNames.ResourceGrouping));
        }

        private GroupFooterBand GetTotalTemplate(XtraReportBase report, int level)
        {
            // Searches only the given container, pairing the footer with the header by level.
            return report.AllControls<GroupFooterBand>().FirstOrDefault(g => g.Tag.ToString().IsMatch("ResourceGroupingTotal") && g.Level == level);
        }

        private XRLabel GetLabel(XRControl container, string tag)
        {
            // Returns null for a missing container or an empty tag. Otherwise it returns the first
            // matching label anywhere under the container, including inside sub-bands.
            if (container == null || !tag.IsPresent())
                return null;

            return container.AllControls<XRLabel>().FirstOrDefault(l => l.Tag.ToString().IsMatch(tag));
        }

        /// <summary>
        /// Copies only size, location, font and non-Text bindings; the caller supplies the Text
        /// expression afterwards.
        /// </summary>
        private XRLabel CopyFrom(XRLabel source)
        {
            var label = new XRLabel
            {
                SizeF = source.SizeF,
                LocationF = source.LocationF,
                Font = source.Font
            };

            foreach (var binding in source.ExpressionBindings)
            {
                if (binding.PropertyName.IsMatch("Text"))
                    continue;

                var newBinding = new ExpressionBinding(binding.EventName, binding.PropertyName, binding.Expression);
                label.ExpressionBindings.Add(newBinding);
            }

            return label;
        }

        private GroupHeaderBand CreateHeaderBand(GroupHeaderBand source, int level, string field, XtraReportBase reportContainer)
        {
            // Each new header groups and sorts ascending on its own field, and its name is derived
            // from that field.
            var band = new GroupHeaderBand() { Level = level };
            band.Name = "ResourceGrouping" + field;
            band.GroupFields.AddRange(new[] { new GroupField(field, XRColumnSortOrder.Ascending) });

            ProcessBand(source, band, reportContainer);

            return band;
        }

        private GroupFooterBand CreateTotalBand(GroupFooterBand source, int level, string field, XtraReportBase reportContainer)
        {
            var band = new GroupFooterBand() { Level = level };
            band.Name = "ResourceGroupingTotal" + field;

            ProcessBand(source, band, reportContainer);

            return band;
        }

        /// <summary>
        /// Copies the template band's bindings and height, then adds the band to the container
        /// before any controls are placed in it.
        /// </summary>
        private void ProcessBand(GroupBand source, GroupBand target, XtraReportBase reportContainer)
        {
            foreach (var binding in source.ExpressionBindings)
            {
                var newBinding = new ExpressionBinding(binding.EventName, binding.PropertyName, binding.Expression);
                target.ExpressionBindings.Add(newBinding);
            }

            target.HeightF = source.HeightF;

            reportContainer.Bands.Capacity++;
            reportContainer.Bands.Add(target);
        }

        /// <summary>
        /// Both outputs stay null when the key has no data row or its name value is undefined, and
        /// the IsPresent checks in Process then skip the key.
        /// </summary>
        private void GetFields(RuntimeDataSource dataSource, string value, DataField keyField, DataField nameField, DataField typeField, out string field, out string fieldDescription)
        {
            field = null;
            fieldDescription = null;

            var data = dataSource.Data.GetBy(keyField, value);
            if (data == null)
                return;

            // An Undefined type marks a built-in resource field: the key itself is parsed as a
            // GUID and mapped to a fixed column name.
            var type = data.Values[typeField].ToText().ToEnum<ResourceFieldType>();
            if (type == ResourceFieldType.Undefined)
            {
                var fieldId = value.ToGuid(false);
                field = GetOtherNameField(fieldId);
                fieldDescription = GetOtherDescriptionField(fieldId);
                return;
            }

            var virtualDataField = data.Values[nameField];
            if (virtualDataField.IsUndefined())
                return;

            // Other fields take the stored name, with the description column formed by suffix:
            // Cost gives Cost__Description.
            field = virtualDataField.ToText();
            fieldDescription = field + "__Description";
        }

        /// <summary>
        /// Returns null for any GUID not listed, which leaves the key unresolved.
        /// </summary>
        private string GetOtherNameField(Guid field)
        {
            if (field == Fields.ResourceFieldTypeId)
                return "ResourceType";

            if (field == Fields.ResourceFieldResourceId)
                return "ResourceName";

            if (field == Fields.ResourceFieldClassId)
                return "ResourceClass";

            if (field == Fields.ResourceFieldIndirectPoolId)
                return "ResourceBurdenPool";

            if (field == Fields.ResourceFieldRateBandId)
                return "ResourceRateBand";

            if (field == Fields.ResourceFieldSourceTypeId)
                return "ResourceSourceType";

            if (field == Fields.ResourceFieldAccountingCalendarId)
                return "AccountingCalendar";

            return null;
        }

        /// <summary>
        /// Only four built-in fields have a description column. The rest return null, so their
        /// labels get no description suffix.
        /// </summary>
        private string GetOtherDescriptionField(Guid field)
        {
            if (field == Fields.ResourceFieldTypeId)
                return "ResourceDescription";

            if (field == Fields.ResourceFieldIndirectPoolId)
                return "ResourceBurdenPoolDescription";

            if (field == Fields.ResourceFieldRateBandId)
                return "ResourceRateBandDescription";

            if (field == Fields.ResourceFieldAccountingCalendarId)
                return "AccountingCalendarDescription";

            return null;
        }

        /// <summary>
        /// Draws a top border above a total only when its summary produces a non-empty result, so
        /// empty totals print without a rule.
        /// </summary>
        private void BeforeTotalLabelPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
        {
            var label = sender as XRLabel;
            if (label == null || label.Summary == null)
                return;

            var result = label.Summary.GetResult();
            label.Borders = result != null && result.ToString().IsPresent() ? DevExpress.XtraPrinting.BorderSide.Top : DevExpress.XtraPrinting.BorderSide.None;
        }
    }

    /// <summary>
    /// Configures the TaskGrouping parameter from the TaskCustomFields data source.
    /// </summary>
    [ParameterName("TaskGrouping")]
    public class TaskGroupingParameterConfigurator : IParameterConfigurator
    {
        public string Name => "TaskGrouping";

        public async Task Configure(Parameter parameter, ParameterConfigurationContext context)
        {
            var sources = context.Sources;
            // Without a TaskCustomFields source the parameter is left unchanged.
            if (sources.ContainsKey("TaskCustomFields"))
            {
                var taskCustomFieldsSource = sources["TaskCustomFields"];
                var dataSource = await context.GetDataSource(taskCustomFieldsSource.Name);

                // The lookup shows custom field names but stores their positions as values, listed
                // in ascending position order.
                var option = new DynamicListLookUpSettings
                {
                    DataSource = dataSource,
                    DisplayMember = "TaskCustomFieldName",
                    ValueMember = "TaskCustomFieldPosition",
                    SortMember = "TaskCustomFieldPosition",
                    SortOrder = ColumnSortOrder.Ascending
                };

                parameter.Type = typeof(string);
                parameter.LookUpSettings = option;
            }
        }

    }
}
