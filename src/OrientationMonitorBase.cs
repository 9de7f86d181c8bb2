/*
 * Turns acceleration readings into orientation-change events: a background thread polls
 * GetAcceleration once a second and accepts a new direction only after three readings in a row
 * agree on it. It then calls SendWakeMessage, and OnMessageReceived raises the handlers. Adding a
 * handler starts the thread; removing the last one, or disposing, stops it.
 */
using System;
using System.Threading;

internal abstract class OrientationMonitorBase : MessageWindowHost, IDisposable, IOrientationSource
{
	public OrientationMonitorBase()
	{
		// The constructor calls the abstract GetAcceleration, so a subclass's override runs before
		// that subclass's own constructor body.
		this.currentOrientation = this.GetAcceleration().GetDominantDirection();
	}

	private void PollOrientation()
	{
		DeviceOrientation previous = this.currentOrientation;
		int agreeing = 0;
		for (;;)
		{
			try
			{
				DeviceOrientation reading = this.GetAcceleration().GetDominantDirection();
				// Example: with currentOrientation PositiveZ and three readings of PositiveX,
				// agreeing goes 1, 2, 3 and the third switches; a differing reading in between
				// resets the count.
				if (reading != previous)
				{
					agreeing = 0;
				}
				previous = reading;
				if (reading != this.currentOrientation)
				{
					agreeing++;
				}
				if (agreeing > 2)
				{
					this.currentOrientation = reading;
					agreeing = 0;
					this.SendWakeMessage();
				}
			}
			catch (Exception)
			{
			}
			Thread.Sleep(1000);
		}
	}

	public void AddOrientationChangedHandler(OrientationChangedHandler handler)
	{
		this.orientationChanged += handler;
		this.StartThread(new ThreadStart(this.PollOrientation));
	}

	public void RemoveOrientationChangedHandler(OrientationChangedHandler handler)
	{
		this.orientationChanged -= handler;
		if (this.orientationChanged == null)
		{
			this.StopThread();
		}
	}

	public abstract Vector3 GetAcceleration();

	public DeviceOrientation GetOrientation()
	{
		return this.GetAcceleration().GetDominantDirection();
	}

	protected override void ReleaseResources(bool disposing)
	{
		base.ReleaseResources(disposing);
		if (disposing)
		{
			this.StopThread();
		}
	}

	protected override void OnMessageReceived()
	{
		if (this.orientationChanged != null)
		{
			this.orientationChanged(this);
		}
	}

	protected DeviceOrientation currentOrientation;

	private OrientationChangedHandler orientationChanged;
}
