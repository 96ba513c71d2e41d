/*
 * Compares EMenuType values by plain equality and hashes each by its integer value, through one
 * shared static instance.
 */
using System.Collections.Generic;

internal class EMenuTypeComparer : IEqualityComparer<EMenuType>
{
	internal static readonly EMenuTypeComparer Instance = new EMenuTypeComparer();

	bool IEqualityComparer<EMenuType>.Equals(EMenuType x, EMenuType y)
	{
		return x == y;
	}

	int IEqualityComparer<EMenuType>.GetHashCode(EMenuType obj)
	{
		return (int)obj;
	}
}
