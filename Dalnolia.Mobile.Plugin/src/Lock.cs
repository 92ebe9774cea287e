/*
 * Monitor wait and notify on this instance; callers must already hold lock on it.
 */
using System.Threading;

namespace Dalnolia.Mobile.Plugin
{
	public class Lock
	{
		public void Wait()
		{
			// A timeout of -1 waits with no limit.
			Wait(-1);
		}
		public void Wait(int timeout)
		{
			Monitor.Wait(this, timeout);
		}

		public void NotifyAll()
		{
			Monitor.PulseAll(this);
		}
	}
}
