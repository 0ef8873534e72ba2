/*
 * Pulses a tint once every timeBetween seconds between StartBlink and StopBlink. GetColor both
 * advances and reads the pulse, so it should be called once per frame. Each pulse sweeps an angle
 * from 0.01 up to π and shades white toward 1 minus target by |sin| of that angle.
 */
using UnityEngine;

public class Blink
{
	// Provides blinking and color changing functions for a material.
	// Once started, a blink is repeated every timeBetween seconds (2 seconds by default).

	private float nextBlink;
	private float colorChangeAngle;
	private float speed = 5.0f;
	private float timeBetween = 2.0f;
	private Vector4 target = new Vector4(0.8f, 0.0f, 0.8f, 0.0f);

	public Blink()
	{
	}

	public Blink(float speed, float timeBetween, Color target)
	{
		this.speed = speed;
		this.timeBetween = timeBetween;
		this.target = new Vector4(target.r, target.g, target.b, target.a);
	}

	public bool IsBlinking()
	{
		return nextBlink > 0.0f;
	}

	public void StartBlink()
	{
		nextBlink = Time.time + timeBetween;
	}

	public void StopBlink()
	{
		nextBlink = 0.0f;
		colorChangeAngle = 0.0f;
	}

	public Color GetColor()
	{
		if (nextBlink > 0 && Time.time > nextBlink)
		{
			nextBlink = Time.time + timeBetween;
			colorChangeAngle = 0.01f;
		}

		float val = Mathf.Abs(Mathf.Sin(colorChangeAngle));
		if (colorChangeAngle > 0 && colorChangeAngle < Mathf.PI)
		{
			// At the default speed of 5, a pulse lasts about π/5 ≈ 0.63 s. With the default
			// target, its peak color is (0.2, 1, 0.2, 1).
			colorChangeAngle += Time.deltaTime * speed;
		}
		else
		{
			colorChangeAngle = 0;
		}

		return new Color(1-(val*target.x), 1-(val*target.y), 1-(val*target.z), 1-(val*target.w));
	}
}
