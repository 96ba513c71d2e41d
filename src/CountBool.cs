/*
 * Adds 1 for each true and subtracts 1 for each false. The object converts to true only while the
 * tally is above zero.
 */
using UnityEngine;

public class CountBool
{
	public CountBool()
	{
		this.Count = 0;
	}

	public int Count {
		get;
		private set;
	}

	public void Add(bool valid)
	{
		Count +=  (valid ? 1 : -1);
	}

	public void Reset() {
		Count = 0;
	}

	public static implicit operator bool(CountBool cb)
	{
		return cb.Count > 0;
	}

}
