/*
 * Holds one step's name, status, tick counts and start and end times, and derives a percentage
 * from the ticks.
 */
using System;

using ToolInterfaces;

namespace DataToolBox
{
	public class Step
	{
		public string			Name;
		public ExecutionStatus	Status;
		public int				TotalTicks;
		public int				Ticks;
		public DateTime			StartTime;
		public DateTime			EndTime;

		public Step() {
			Name		= null;
			Ticks		= 0;
			TotalTicks	= 100;
			Status		= ExecutionStatus.Ready;
		}

		/// <summary>
		/// Division is integer before the cast, so the result is truncated: Ticks 2 of 3 gives 66.
		/// A TotalTicks of 0 gives 0.
		/// </summary>
		public int GetProgressValue() {
			if (TotalTicks == 0) {
				return (0);
			}
			return ((int) Math.Round((double) (Ticks*100 / this.TotalTicks)));
		}
	}
}
