/*
 * Returns a stored value, reloading it through the supplied loader once the delay has passed since
 * the last load.
 */
using System;
using UnityEngine;

public class DataCache<T>
{
	private float refreshDelay;
	private Action<Action<T>> refreshCallback;

	private float lastRefreshTime;
	private T data;

	public DataCache(float refreshDelay, Action<Action<T>> refreshCallback)
	{
		this.refreshDelay = refreshDelay;
		this.refreshCallback = refreshCallback;

		// Puts the last load one delay before time zero, so any request after time zero triggers a
		// load.
		lastRefreshTime = -refreshDelay;
	}

	public void GetData(Action<T> callback)
	{
		if(refreshCallback != null && Time.time - lastRefreshTime > refreshDelay)
		{
			refreshCallback((T newData) =>
			{
				data = newData;
				// Timed from the loader's answer, not from the request.
				lastRefreshTime = Time.time;

				if(callback != null)
					callback(data);
			});
		}
		else
		{
			if(callback != null)
				callback(data);
		}
	}
}
