// Stands in for Unity's UnitySynchronizationContext: work that other threads send to the player's thread runs between frames,
// and the operations in flight (network requests, downloads) are counted, so that tests can step frames once their replies are in.
using System.Threading;

namespace UnityEngine
{
	sealed class PlayerContext : SynchronizationContext
	{
		internal static readonly PlayerContext Instance = new PlayerContext();
		static int pending;

		internal static bool Busy { get { return Volatile.Read(ref pending) > 0; } }

		public override void Send(SendOrPostCallback d, object state) { lock (Player.Sync) d(state); }
		public override void Post(SendOrPostCallback d, object state) { ThreadPool.QueueUserWorkItem(s => Send(d, s), state); }
		public override void OperationStarted() { Interlocked.Increment(ref pending); }
		public override void OperationCompleted() { Interlocked.Decrement(ref pending); }
		public override SynchronizationContext CreateCopy() { return this; }
	}
}
