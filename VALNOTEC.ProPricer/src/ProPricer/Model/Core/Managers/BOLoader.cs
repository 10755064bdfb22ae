/*
 * Base for one-shot load operations: Execute runs the subclass's ExecuteCore at most once and then
 * disposes the loader, even when ExecuteCore throws.
 */
using System;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	abstract class BOLoader: IDisposable
	{
		public bool Disposed { get; private set; }
		public bool Executed { get; private set; }
		protected abstract void ExecuteCore();

		public void Execute()
		{
			if (this.Executed)
				return;
			// The flag is set before the work runs, so a repeated call returns at once even if the
			// first one failed.
			this.Executed = true;
			try
			{
				this.ExecuteCore();
			}
			finally
			{
				this.Dispose();
			}
		}


		public void Dispose()
		{
			if (!this.Disposed)
			{
				this.Disposed = true;
				this.DisposeCore();
			}
		}
		protected virtual void DisposeCore() {}
	}
}
