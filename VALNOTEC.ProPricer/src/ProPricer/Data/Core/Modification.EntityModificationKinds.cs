namespace VALNOTEC.ProPricer.Data.Core {
	internal abstract partial class Modification {
		/// <summary>
		/// A modification that creates entities of one type.
		/// </summary>
		internal interface IEntityCreate : IEntityModification {
		}

		/// <summary>
		/// A modification that updates entities of one type.
		/// </summary>
		internal interface IEntityUpdate : IEntityModification {
		}

		/// <summary>
		/// A modification that deletes entities of one type.
		/// </summary>
		internal interface IEntityDelete : IEntityModification {
		}
	}
}
