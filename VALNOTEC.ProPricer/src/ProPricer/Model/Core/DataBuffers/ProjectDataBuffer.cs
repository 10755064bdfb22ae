/*
 * Holds a project's master data (team leader, solicitation, issuing office, creator, creation
 * date, parent folder) and its four report head lines and footer. Equality is split into a master
 * check and an info check. The creator reference is cleared when the target being removed is the
 * creator. The nested SettingsHandler moves head lines and footer between this buffer and a small
 * settings XML document, filling gaps from the owning workspace's report defaults. Because of
 * that, it needs Owner to be a Project in a workspace.
 */
using System;
using System.Xml;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class ProjectDataBuffer: BOStandardDataBuffer, IFolderItemDataBuffer
	{
		#region Fields

		internal string TeamLeader;
		internal string Solicitation;
		internal string IssuingOffice;
		internal User creator;
		internal DateTime CreationDate;

		internal string RptFooter;

		#endregion

		#region Properties

		public Folder ParentFolder { get; set; }

		internal User Creator
		{
			get { return creator; }
			set { this.SetReferenceField(ref creator, value); }
		}

		#endregion

		#region Construction

		private ProjectDataBuffer() {}

		#endregion

		#region BODataBuffer

		protected override void InitializeClone()
		{
			base.InitializeClone();

			// Gives the clone the array returned by CloneHelper.CloneArray instead of the
			// reference carried over from the source.
			RptHeadLines = CloneHelper.CloneArray(RptHeadLines);
		}

		#endregion

		#region Data Equality

		internal string[] RptHeadLines = new string[4];

		internal bool MasterDataEquals(ProjectDataBuffer other)
		{
			// Folder and creator are matched with ==, the other fields by value. Head lines and
			// footer are left to InfoDataEquals.
			return BOStandardDataBuffer.Equals(this, other) &&
				ParentFolder == other.ParentFolder &&
				TeamLeader == other.TeamLeader &&
				Solicitation == other.Solicitation &&
				IssuingOffice == other.IssuingOffice &&
				Creator == other.Creator &&
				CreationDate == other.CreationDate;
		}

		internal bool InfoDataEquals(ProjectDataBuffer other)
		{
			// Both buffers must agree on Master1. When it is off on both, they are equal without
			// looking at lines or footer; when it is on, lines and footer must match too.
			return	dataFlags[CoreDataFlags.Master1] == other.dataFlags[CoreDataFlags.Master1] &&
					(
						!dataFlags[CoreDataFlags.Master1] ||
						(
							ArrayUtils.Equals(RptHeadLines, other.RptHeadLines) &&
							RptFooter == other.RptFooter
						)
					);
		}

		#endregion

		#region Items Access

		internal new Project Owner
		{
			// Uses as, so this is null when the owner is not a Project, and Workspace below would
			// then throw.
			get { return base.Owner as Project; }
		}

		private Workspace Workspace
		{
			get { return Owner.ParentWorkspace; }
		}

		#endregion

		#region Persistence

		internal override bool AllowDeleteReferenced(BusinessObject target)
		{
			// Returns true only when the target is this project's creator.
			return creator == target;
		}

		internal override void OnClearTargetReferences(BusinessObject target)
		{
			if(creator == target)
			{
				// Writes the field directly rather than through the Creator setter, then signals a
				// content change only while the buffer is active.
				creator = null;
				if(IsActive) Owner.ContentChanged();
			}
		}

		#endregion

		#region Data Transfer

		internal static class SettingsHandler
		{
			#region Methods

			private static void GetTitleHeadLines(ReportDefaults defaults, XmlElement settings, string[] lines)
			{
				const int settingCount = 4;

				for(int index = 0; index < settingCount; index++)
				{
					// For index 0 this selects Reports/Titles/Title[@Line = '1']/@Value under the
					// settings root.
					var titleNode = (XmlAttribute)settings.SelectSingleNode("Reports/Titles/Title" + RptHeaderCriteria(index) + "/@Value");
					// A missing attribute falls back to the workspace default for that line; a
					// present one goes through ParseHeadLine.
					lines[index] = titleNode != null ? ParseHeadLine(titleNode.Value) : defaults.RptHeadLines[index];
				}
			}

			private static void SetTitleHeadLines(ReportDefaults defaults, XmlElement settings, string[] lines)
			{
				const int settingCount = 4;
				// Creates the Reports/Titles path if it is absent, then finds or adds one Title
				// element per line and sets its Value.
				var titles = settings.GetOrCreateElement("Reports/Titles");

				for(int index = 0; index < settingCount; index++)
				{
					var titleNode = (XmlElement)titles.SelectSingleNode("Title" + RptHeaderCriteria(index));

					if(titleNode == null)
					{
						titleNode = titles.OwnerDocument.CreateElement(Names.Reports.Titles.TitleElementName);
						titleNode.SetAttribute(Names.Reports.Titles.Line, ((int?)(index + 1)).ToString());
						titles.AppendChild(titleNode);
					}

					titleNode.SetAttribute("Value", lines[index]);
				}
			}

			private static string RptHeaderCriteria(int index)
			{
				return "[@Line = '" + (((int?)(index + 1)).ToString()) + "']";
			}

			private static string ParseHeadLine(string value)
			{
				if(string.IsNullOrEmpty(value)) return value;

				// Swaps each PP8 variable for its current counterpart.
				value = value.Replace(CoreSystemSettingsData.RptHeaders.PP8CompanyNameVariable, CoreSystemSettingsData.RptHeaders.CompanyNameVariable);
				value = value.Replace(CoreSystemSettingsData.RptHeaders.PP8ReportNameVariable, CoreSystemSettingsData.RptHeaders.ReportNameVariable);

				return value;
			}
			#endregion

			#region Events

			public static void UpdateContent(ProjectDataBuffer target, string xml)
			{
				var document = new XmlDocument();
				// LoadXml throws XmlException on malformed input before the target is touched.
				document.LoadXml(xml);

				var settings = document.DocumentElement;
				var defaults = target.Workspace.ReportDefaults;

				// Fills the buffer's existing array in place rather than replacing it.
				GetTitleHeadLines(defaults, settings, target.RptHeadLines);

				// Reads the footer through ReadStringAttribute, with the workspace default as the
				// fallback.
				target.RptFooter = settings.ReadStringAttribute(Names.Reports.Path, Names.Reports.Footer, "Value", defaults.RptFooter);
			}

			public static string GetContent(ProjectDataBuffer source)
			{
				var document = new XmlDocument();
				var settings = document.CreateElement("Settings");
				document.AppendChild(settings);

				var reports = document.CreateElement(Names.Reports.Path);

				// Titles are written under Settings through Reports/Titles, not into the reports
				// element created above.
				SetTitleHeadLines(source.Workspace.ReportDefaults, settings, source.RptHeadLines);

				reports.WriteAttribute(source.RptFooter, "", Names.Reports.Footer, "Value", Defaults.Reports.Footer, true);

				// The separate reports element is attached only if WriteAttribute gave it
				// children.
				if(reports.HasChildNodes) settings.AppendChild(reports);

				return settings.OuterXml;
			}
			#endregion

			#region Internal Types

			internal static class Names
			{
				internal static class Reports
				{
					public const string Path = "Reports";
					public const string Footer = "Footer";

					internal static class Titles
					{
						public const string Path = Reports.Path + "/Titles";
						public const string TitleElementName = "Title";
						public const string Line = "Line";
					}
				}
			}

			internal static class Defaults
			{
				public static class Reports
				{
					public const string Footer = "";
				}
			}
			#endregion
		}

		#endregion
	}
}
