/*
 * Service that times each Consumer.PerformAction call with a Stopwatch and accumulates the elapsed
 * ticks into running minimum, maximum, sum and count.
 */
using System;
using System.Diagnostics;
using Pelvavik.AppServer.cOne.Service;

namespace ComponentB {
	public class SomeUser : AbstractService {

		private long min, max, sum, count;

		#region references
		public IConsumer Consumer { get; set; }
		#endregion

		public string DoingDoing(String stuff) {

			Stopwatch sw = new Stopwatch();
			sw.Start();
			this.Consumer.PerformAction("Make things happen!");
			sw.Stop();
			// These are raw Stopwatch ticks, scaled by Stopwatch.Frequency, not TimeSpan ticks.
			long elapsedTime = sw.ElapsedTicks;
			if( min > elapsedTime ) min = elapsedTime;
			if( max < elapsedTime ) max = elapsedTime;
			sum += elapsedTime;
			++count;
			return "ready";
		}

		public SomeUser(){
			// Extreme starting values let the first timing replace both min and max.
			min = long.MaxValue;
			max = long.MinValue;
			sum = 0;
			count = 0;
		}

	}
}
