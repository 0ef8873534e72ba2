/*
 * Draws stacked bars along the bottom of the screen: one per EnemyTurrisToss listed at start, or a
 * single bar if there are none. While its enemy is shooting, a bar follows that enemy's health.
 * Outside that, the first bar follows the robot's tap progress through Robot.TapEvent. Bars start
 * hidden and appear when their value first updates. OnDestroy removes each bar's tap handler.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameProgressBar : MonoBehaviour 
{
	private List<EnemyTurrisToss> turrisList;
	private Texture2D progressTexture, bgTexture;
	/// <summary>
	/// Only bgWidth is initialised here, as the border in pixels around each bar; the other values
	/// are set in Start.
	/// </summary>
	private float barHeight, barMaxWidth, barPosX, bgWidth = 2;
	private List<ProgressBar> progressBars = new List<ProgressBar>();
	
	private class ProgressBar
	{
		private float progress;
		private bool barVisible;
		private bool robot;
		
		public ProgressBar()
		{
			progress = 1;
			barVisible = false;
		}
		
		public float Progress
		{
			get
			{
				return progress;
			}
		}
		
		public bool BarVisible
		{
			get
			{
				return barVisible;
			}
		}
		
		public void SetEnemy(EnemyTurrisToss enemy)
		{
			enemy.ShootingStatusChanged += new EnemyTurrisToss.ShootingStatusChangedDelegate(TurrisShooting);
		}
		
		public void SetRobot()
		{
			Robot.TapEvent += new Robot.TapDelegate(ProgressChangedRobot);
			robot = true;
		}
		
		public void Release()
		{
			Robot.TapEvent -= new Robot.TapDelegate(ProgressChangedRobot);
		}
		
		private void ProgressChangedEnemy(EnemyTurrisToss turris, float newValue, float maxValue)
		{	
			if (maxValue == 0)
			{
				progress = 0;
			}
			else
			{
				// Progress is the remaining health fraction, for example 30 of 120 gives 0.25; a
				// zero maximum counts as empty.
				progress = newValue/maxValue;
			}
			// At zero the bar stops following damage but stays visible until the enemy stops
			// shooting.
			if (progress <= Single.Epsilon)
			{
				progress = 0;
				turris.TakeDamage -= new EnemyTurrisToss.TakeDamageDelegate(ProgressChangedEnemy);
			}
		}
		
		private void ProgressChangedRobot(int currentTaps, int neededTaps)
		{
			if (neededTaps == 0)
			{
				progress = 0;
			}
			else
			{
				// Shows the taps still needed: 3 of 12 taps gives 1 - 0.25 = 0.75. The bar hides
				// once no taps remain.
				progress = 1-(float)currentTaps/(float)neededTaps;
			}
			if (progress <= Single.Epsilon)
			{
				progress = 0;
				barVisible = false;
			}
			else if (!barVisible)
			{
				barVisible = true;
			}
		}
		
		private void TurrisShooting(EnemyTurrisToss turris, bool shooting)
		{
			if (shooting)
			{
				// While the enemy shoots, the robot bar stops taking tap updates so it shows only
				// enemy health; they resume when shooting stops.
				if (robot)
				{
					Robot.TapEvent -= new Robot.TapDelegate(ProgressChangedRobot);
				}
				turris.TakeDamage += new EnemyTurrisToss.TakeDamageDelegate(ProgressChangedEnemy);
				// Seeds the bar at once from the current health rather than waiting for the next
				// hit.
				ProgressChangedEnemy(turris,turris.health,turris.MaxHealth);
				if (!barVisible)
				{
					barVisible = true;
				}
			}
			else
			{
				if (robot)
				{
					Robot.TapEvent += new Robot.TapDelegate(ProgressChangedRobot);
				}
				turris.TakeDamage -= new EnemyTurrisToss.TakeDamageDelegate(ProgressChangedEnemy);
				barVisible = shooting;
			}
		}
	}

	void Start()
	{
		bgTexture = Resources.Load("Textures/black") as Texture2D;
		progressTexture = Resources.Load("Textures/enemy_healthbar") as Texture2D;
		
		barHeight = Screen.width*0.01f;
		barPosX = 0.1f*Screen.width;
		barMaxWidth = 0.8f*Screen.width;
		
		turrisList = EnemyTurrisToss.turris;
		if (turrisList.Count == 0)
		{
			ProgressBar newBar = new ProgressBar();
			progressBars.Add(newBar);
		}
		else
		{
			foreach (EnemyTurrisToss turris in turrisList)
			{
				ProgressBar newBar = new ProgressBar();
				newBar.SetEnemy(turris);
				progressBars.Add(newBar);
			}
		}
		// Only the first bar also tracks robot taps.
		progressBars[0].SetRobot();
	}
	
	void OnDestroy()
	{
		foreach (ProgressBar bar in progressBars)
			bar.Release();
	}
	
	public void DrawGUI()
	{
		for (int i=0; i<progressBars.Count; i++)
		{
			if (progressBars[i].BarVisible)
			{
				// Bar i sits i rows above the bottom: a backing rect bgWidth larger on each side,
				// the full bar, then the backing again over the lost part. Example on a 1000x600
				// screen with i=0: the bar is 10 high at y 588, its backing is 14 high at y 586,
				// and at progress 0.25 the cover starts at x 100+800*0.25 = 300.
				GUI.DrawTexture(new Rect(barPosX-bgWidth,
										 Screen.height-(i+1)*barHeight-(i+2)*bgWidth,
										 barMaxWidth+2*bgWidth,
										 barHeight+2*bgWidth), bgTexture);
				GUI.DrawTexture(new Rect(barPosX,
										 Screen.height-(i+1)*barHeight-(i+1)*bgWidth,
										 barMaxWidth,
										 barHeight), progressTexture);
				GUI.DrawTexture(new Rect(barPosX+barMaxWidth*progressBars[i].Progress,
										 Screen.height-(i+1)*barHeight-(i+1)*bgWidth,
										 barMaxWidth*(1-progressBars[i].Progress),
										 barHeight), bgTexture);
			}
		}
	}
}
