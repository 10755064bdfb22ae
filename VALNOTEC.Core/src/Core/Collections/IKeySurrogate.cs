/*
 * Declares key hashing, equality and ordering against values of any type.
 */
namespace VALNOTEC.Core.Collections
{
	public interface IKeySurrogate
	{
		int GetKeyHashCode();
		bool KeyEquals<TValue>(TValue value);
		int CompareKeyTo<TValue>(TValue value);
	}
}
