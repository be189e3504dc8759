#pragma warning disable 1591
namespace Sample
{
	using System;
	using System.Web;
	using System.Collections;
	using System.Collections.Generic;

	// Object to create an estimate of time based on progress of a multi-part job
	public class TimeEstimate
	{
		// estimate for how much time remains
		private TimeSpan estimateRemain;
		/// <summary>
		/// Zero until the first ChunkFinished call.
		/// </summary>
		public TimeSpan EstimateRemain
		{
			get { return estimateRemain; }
		}

		// Times of the last however many chunks, with the earliest first
		// allocate a little for the max number of chunks we might be waiting on
		private Queue<DateTime> times;
		// Total number of chunks
		private int totalChunks;
		// Number of finished chunks
		private int finishedChunks;
		// Start time
		private DateTime startTime;

		// Constructor
		public TimeEstimate(int numChunks)
		{
			// No check on the count. Zero or a negative count leaves nothing remaining, so the
			// estimate is zero from the first report.
			totalChunks = numChunks;
			finishedChunks = 0;
			startTime = Time.CurrentTime();
			// Initial capacity only; the queue grows as needed. For example, numChunks 10 gives
			// room for 6.
			times = new Queue<DateTime>(numChunks / 2 + 1);
		}

		// Report that a chunk has finished
		public void ChunkFinished()
		{
			// Update time of when the last chunk finished
			DateTime now = Time.CurrentTime();
			times.Enqueue(now);
			finishedChunks++;

			// Calculate number of chunks left to finish
			int remainingChunks = totalChunks - finishedChunks;
			// Clamped so that reporting more chunks than totalChunks gives a zero estimate instead
			// of a negative one.
			remainingChunks = (remainingChunks >= 0) ? remainingChunks : 0;

			// Make sure that the queue only has the last few chunks
			while (times.Count > remainingChunks || (times.Count > 200 && ((now - startTime).TotalSeconds) > 20))
			{
				// The rate window slides forward: the oldest finish time becomes the new start.
				// The queue is therefore never larger than remainingChunks, and it is cut back
				// below 200 once more than 20 seconds have passed. When remainingChunks is 0 the
				// queue is emptied completely.
				startTime = times.Dequeue();
			}

			// Calculate the estimate of progress left
			float progressLeft = (remainingChunks > 0) ? ((float)remainingChunks / (float)times.Count) : 0;
			// remaining time = window length × remaining ÷ chunks in window. For example, 4 chunks
			// in 8 s with 6 left gives 8 × 6/4 = 12 s. TotalSeconds is cut down to whole seconds,
			// and the cast to int overflows for very long estimates.
			estimateRemain = new TimeSpan(0, 0, (int)((now - startTime).TotalSeconds * progressLeft));
		}
	}
}
