/*
 * A static event bus maps each EEventComamnd, stored as its int value, to one multicast
 * Action<object>. That shared dictionary is the one AddListener, RemoveListener, Dispatch and
 * Clear all work on.
 */
using System.Collections.Generic;
using System;

public class EventManager : Singleton<EventManager>
{
	public static void AddListener(EEventComamnd command, Action<object> onCall)
	{
		int eventIntComamnd = (int)command;
		if( false == mActionMapping.ContainsKey( eventIntComamnd ) )
		{
			mActionMapping.Add(eventIntComamnd,new Action<object>(onCall));
		}
		else
		{
			// Removing before adding keeps a handler registered once: adding the same delegate
			// twice leaves a single copy, moved to the end of the call order.
			mActionMapping[eventIntComamnd] = ( mActionMapping[eventIntComamnd] - onCall ) + onCall;
		}
	}
	
	public static void RemoveListener(EEventComamnd command, Action<object> onCall)
	{
		int eventIntComamnd = (int)command;
		if( true == mActionMapping.ContainsKey( eventIntComamnd ) )
		{
			Action<object> rest = mActionMapping[eventIntComamnd] - onCall;
			if( rest == null )
			{
				// An empty delegate is null, so the key is dropped and Dispatch skips it.
				mActionMapping.Remove(eventIntComamnd);
			}
			else
			{
				mActionMapping[eventIntComamnd] = rest;
			}
		}
	}

	public static void Dispatch(EEventComamnd command , object value = null)
	{
		int eventIntComamnd = (int)command;
		if( true == mActionMapping.ContainsKey( eventIntComamnd ) )
		{
			mActionMapping[eventIntComamnd]( value );
		}
    }
	
	public static void Clear()
	{
		mActionMapping.Clear();
	}
	
	private static Dictionary<int, Action<object>> mActionMapping = new Dictionary<int, Action<object>>();
}
