/*
 * Remembers when each string key was added and, each time DoDetect runs, removes keys older than
 * timeoutSeconds, so IsTracked reports false for them afterwards.
 */
using System;
using ESBasic.ObjectManagement.Managers;
using ESBasic.Threading.Engines;

internal class ExpiringKeyDetector : BaseCycleEngine
{
	private ObjectManager<string, DateTime> trackedKeys;
	
	private int timeoutSeconds;
	
	
	public void Track(string key)
	{
		this.trackedKeys.Add(key, DateTime.Now);
	}
	
	public bool IsTracked(string key)
	{
		return this.trackedKeys.Contains(key);
	}
	
	private bool IsExpired(DateTime trackedAt)
	{
		// Strictly greater, so a key exactly timeoutSeconds old survives this pass.
		return (DateTime.Now - trackedAt).TotalSeconds > (double)this.timeoutSeconds;
	}
	
	protected override bool DoDetect()
	{
		if (this.trackedKeys.Count != 0)
		{
			this.trackedKeys.RemoveByPredication(this.IsExpired);
		}
		return true;
	}
}
