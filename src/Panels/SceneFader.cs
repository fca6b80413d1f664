/*
 * Fades a set of UI graphics toward destColor or toward clear, one step per frame, and calls a
 * completion delegate when a fade ends. FadeIn or FadeOut sets the direction flag and resets t.
 * Update then drives the matching step method until a colour passes its threshold and the flag is
 * cleared. If both flags are set, fading to black wins.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Engine;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.QuestSystem;

namespace Zenvodor.XQuest1.Panels
{	
	public class SceneFader : MonoBehaviour
	{
		private const float DURATION_FAST = 0.35f;
		private const float DURATION_NORMAL = 0.9f;

		protected Color destColor = Color.black;
		public float duration = DURATION_NORMAL;
		private float t = 0.0f;

		public bool isFadingToBlack = false;
		public bool isFadingToClear = false;

		public delegate void FadeCompletedDelegate();
		public FadeCompletedDelegate FadeInCompleted;
		public FadeCompletedDelegate FadeOutCompleted;

		public List<Graphic> FadeGraphics;

		void Awake()
		{
			
		}

		void Update()
		{
			if (isFadingToBlack)
			{
				UpdateFadeToBlack();
			}
			else if (isFadingToClear)
			{
				UpdateFadeToClear();
			}
		}

		private void UpdateFadeToClear()
		{
			foreach (Graphic g in FadeGraphics)
			{
				// Each step moves the colour a fraction t of the remaining distance while t keeps
				// growing, so the fade speeds up as it goes.
				g.color = Color.Lerp(g.color, Color.clear, t);
				if (t < 1.0f)
				{
					// The 1.2 factor makes clearing faster. With duration 0.9 and one graphic, t
					// reaches 1 after about 0.75 seconds. t grows once for each graphic processed.
					t += Time.deltaTime / duration * 1.2f;
				}

				// The loop stops at the first graphic whose alpha falls to 0.05 or below; that
				// graphic snaps to clear and the fade ends.
				if (g.color.a <= 0.05f)
				{
					g.color = Color.clear;
					isFadingToClear = false;
					if (FadeOutCompleted != null)
					{
						FadeOutCompleted();
					}
					break;
				}
			}
		}

		private void UpdateFadeToBlack()
		{
			foreach(Graphic g in FadeGraphics)
			{
				g.color = Color.Lerp(g.color, new Color(destColor.r,destColor.g,destColor.b,destColor.a), t);
				if (t < 1.0f)
				{
					t += Time.deltaTime / duration;
				}

				if (g.color.a >= 0.95f)
				{
					g.color = new Color(destColor.r,destColor.g,destColor.b,destColor.a);
					isFadingToBlack = false;
					if (FadeInCompleted != null)
					{
						FadeInCompleted();
					}
					break;
				}
			}
		}

		/// <summary>
		/// FadeIn first makes every graphic fully clear and picks 0.35 or 0.9 seconds. FadeOut
		/// keeps the current colours and the last duration.
		/// </summary>
		public void FadeIn(bool fastSpeed)
		{
			duration = fastSpeed ? DURATION_FAST : DURATION_NORMAL;
			foreach (Graphic g in FadeGraphics)
			{
				g.color = Color.clear;
			}
			isFadingToBlack = true;
			isFadingToClear = false;
			t = 0.0f;
		}

		public void FadeOut()
		{
			isFadingToBlack = false;
			isFadingToClear = true;
			t = 0.0f;
		}
	}
}
