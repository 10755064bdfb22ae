/*
 * Derived classes supply an expression tree that maps a TData value to an int.
 */
using System.Linq.Expressions;

// ReSharper disable once CheckNamespace
namespace VALNOTEC.ProPricer.Data.Core {
	internal abstract class AutoNumberDataMemberInfo<TData> {
		public abstract Expression<System.Func<TData, int>> Member {
			get;
		}
	}
}
