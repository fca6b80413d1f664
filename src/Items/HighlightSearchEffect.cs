/*
 * Fades a child mesh's material from transparent to opaque white, holds it for 400 ms of
 * wall-clock time, fades it back out, then destroys the material and the whole object.
 */
using System;
using Zenvodor.XQuest1.Common;
using UnityEngine;

namespace Zenvodor.XQuest1.Items
{

	public class HighlightSearchEffect : MonoBehaviour
	{
		private Material mr;
		private Boolean isBlinkBack;
	    private float alpha;
	    private long reachedMaxTime;

		private void Awake()
		{
			mr = gameObject.GetComponentInChildren<MeshRenderer>().material;
			mr.color = new Color(1, 1, 1, 0);
			alpha = 0;
			isBlinkBack = false;
		}

		// ReSharper disable once UnusedMember.Local
		private void Update()
		{
			// Scaling by 2.3 makes each fade last about 0.43 seconds (1 / 2.3).
			float deltaTime = Time.deltaTime * 2.3f;

			if (isBlinkBack)
			{
			    alpha -= deltaTime;
				if (alpha <= 0)
				{
					alpha = 0;
					Destroy(mr);
					Destroy(gameObject);
				}
			}
			else
			{
				// The exact comparison works because the ramp below clamps alpha to exactly 1.
				if (alpha == 1)
				{
					//give it an extra 0.4 seconds
					DateTime dt = DateTime.Now;
					if ((dt.Ticks - reachedMaxTime) / TimeSpan.TicksPerMillisecond > 400)
					{
						isBlinkBack = true;
					}
				}
				else
				{
					alpha += deltaTime;
					if (alpha >= 1)
					{
						alpha = 1;
						reachedMaxTime = DateTime.Now.Ticks;
					}
				}
			}

			mr.color = new Color(1, 1, 1, alpha);
		}
	}
}
