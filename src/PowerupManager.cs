using System;

namespace Arkanoid
{
	/// <summary>
	/// Timing half of the power-up manager.
	/// </summary>
	public partial class PowerupManager
	{
		/// <summary>
		/// Counts the running power-ups down, stops every type whose time is up, and updates the
		/// wind gauge.
		/// </summary>
		public void Update(double elapsedSeconds, Ball ball)
		{
			for(int i=1; i<Powerups.PowerupCount; ++i)
			{
				if(PowerupAliveTimes[i] > 0)
					PowerupAliveTimes[i] -= elapsedSeconds;
				if(PowerupAliveTimes[i] <= 0)
					StopPowerup(i, ball);
			}
			UpdateWind(elapsedSeconds, ball);
		}
	}
}
