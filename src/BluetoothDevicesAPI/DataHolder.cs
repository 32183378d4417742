using System.Collections.Generic;

namespace BluetoothDevicesAPI
{
	/// <summary>
	/// Turns cumulative revolution counts and their last event times into revolutions per minute.
	/// resolution is the event time's ticks per second (1024, or 2048 for a power meter's wheel).
	/// Counts and times are 16-bit on the wire and wrap; the average covers the last few events.
	/// Notifications append on the Bluetooth sync thread while the game reads the average: both lock.
	/// </summary>
	public class DataHolder
	{
		private const int WINDOW = 4;
		// Notifications that repeat the last event time without new revolutions; after this many
		// the wheel or crank counts as stopped.
		private const int IDLE_LIMIT = 3;

		private readonly int resolution;
		private readonly Queue<KeyValuePair<uint, uint>> intervals = new Queue<KeyValuePair<uint, uint>>();
		private bool hasLast;
		private uint lastRevolutions;
		private uint lastTime;
		private int idle;
		private readonly object gate = new object();

		public DataHolder(int resolution)
		{
			this.resolution = resolution;
		}

		public void Append(uint revolutions, uint time)
		{
			lock (gate) AppendLocked(revolutions, time);
		}

		private void AppendLocked(uint revolutions, uint time)
		{
			if (!hasLast)
			{
				hasLast = true;
				lastRevolutions = revolutions;
				lastTime = time;
				return;
			}

			uint dt = (time - lastTime) & 0xffff;
			uint drev = revolutions >= lastRevolutions ? revolutions - lastRevolutions : (revolutions + 0x10000 - lastRevolutions) & 0xffff;
			lastRevolutions = revolutions;
			lastTime = time;

			if (dt == 0)
			{
				idle++;
				return;
			}

			idle = 0;
			intervals.Enqueue(new KeyValuePair<uint, uint>(drev, dt));
			while (intervals.Count > WINDOW)
				intervals.Dequeue();
		}

		public void Reset()
		{
			lock (gate)
			{
				intervals.Clear();
				hasLast = false;
				idle = 0;
			}
		}

		public float GetAverage()
		{
			lock (gate) return AverageLocked();
		}

		private float AverageLocked()
		{
			if (idle >= IDLE_LIMIT)
				return 0f;

			ulong revs = 0;
			ulong ticks = 0;
			foreach (var i in intervals)
			{
				revs += i.Key;
				ticks += i.Value;
			}

			if (ticks == 0)
				return 0f;
			return revs * 60f * resolution / ticks;
		}
	}
}
