/*
 * Writes lines to a log file, indenting with tabs by section depth; with no file every write does
 * nothing.
 */
using System;

using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Replication
{
	internal sealed class LogWriter
	{
		private LogFile logFile;

		private Int32 level;


		public LogWriter(LogFile logFile)
		{
			this.logFile = logFile;
			this.level = 0;
		}


		public void WriteLine()
		{
			if (this.logFile == null)
				return;

			this.logFile.WriteLine("");
		}


		public void WriteLine(String text)
		{
			if (this.logFile == null)
				return;

			// Level 0 and level 1 get no tabs; for example, level 3 prefixes two tabs.
			String tabs = (this.level > 1) ? new String('\t', this.level - 1) : String.Empty;

			this.logFile.WriteLine(tabs + text);
		}


		public void WriteLine(String text, params String[] args)
		{
			this.WriteLine(String.Format(text, args));
		}


		public void BeginSection(String name)
		{
			++this.level;

			// Only a top-level section gets a blank line before its header.
			if (this.level <= 1)
				this.WriteLine();

			this.WriteLine(ReplicationLogMessage.Section, name);
		}


		public void EndSection()
		{
			--this.level;
		}
	}
}
