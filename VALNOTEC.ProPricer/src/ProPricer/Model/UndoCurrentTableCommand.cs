/*
 * Undo step that sets the container's current table back to the table captured when the command
 * was built, by passing it to the target's UpdateCurrent. Dispose clears the target and the
 * captured table before the base class disposes.
 */
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using ML = VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
	sealed class UndoCurrentTableCommand<TContainer, TTable> : UndoCommand<TContainer>
		where TContainer : BusinessObjectCollection<TTable>, ICoreCurrentTableContainer<TTable>
		where TTable : BusinessEntity, ICurrentTable
	{
		TTable current;
		public UndoCurrentTableCommand(TContainer target, TTable current)
			: base(target)
		{
			this.current = current;
		}

		public override void Execute()
		{
			// Executing the command more than once passes the same captured table again.
			target.UpdateCurrent(current);
		}

		public override void Dispose()
		{
			this.target = null;
			this.current = null;
			base.Dispose();
		}
	}
}
