/*
 * A DeliveryRegister shares a Lock with waiting threads and hands out a DeliveyToken bound to
 * itself; Cancel sets its flag only once, under that lock, and wakes every thread waiting on the
 * Lock.
 */
namespace Dalnolia.Mobile.Plugin
{
	public class DeliveryRegister
	{
		private readonly Lock _lock;
		public DeliveyToken Token { get; }
		public bool Canceled { get; private set; }
		public DeliveryRegister(Lock l)
		{
			_lock = l;
			this.Token = new DeliveyToken(this);
		}
		public void Cancel()
		{
			lock (_lock)
			{
				if (!this.Canceled)
				{
					this.Canceled = true;
					_lock.NotifyAll();
				}
			}
		}
	}
	public struct DeliveyToken
	{
		private readonly DeliveryRegister _register;
		internal DeliveyToken(DeliveryRegister obj)
		{
			_register = obj;
		}
		/// <summary>
		/// A default-constructed token has no register, so it reports canceled.
		/// </summary>
		public bool Canceled { get { if (_register == null) return true; return _register.Canceled; } }
		public void ThrowIfCanceled()
		{

		}
	}
}
