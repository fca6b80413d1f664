/*
 * Moves a projectile in a straight line at a fixed speed from a start point to a target point,
 * then spawns an optional explosion there and destroys itself. Init must be called first, because
 * Update stays idle until then.
 */
using System;
using Zenvodor.XQuest1.Common;
using UnityEngine;

namespace Zenvodor.XQuest1.Items.Particles
{
	public class ParticleProjectile : MonoBehaviour
	{
		public const float SPEED_SLOW = 4f;
		public const float SPEED_MEDIUM = 7f;
		public const float SPEED_FAST = 12f;

		public GameObject ExplosionPrefab;
		public Boolean IsArrow;		//if TRUE it will rotate to the direction, otherwise will still keep its original rotation

		private Vector3 positionFrom;
		private Vector3 positionTo;
		private Boolean hasInitialized = false;
		private Boolean hasArrived = false;
		private float speed;

		public void Init(Vector3 positionFrom, Vector3 positionTo, float speed)
		{
			this.speed = speed;
			this.positionFrom = positionFrom;
			this.positionTo = positionTo;
			hasArrived = false;
			hasInitialized = true;
			transform.position = positionFrom;

			//rotate arrow
			if (IsArrow)
			{
				// Arrows fly 20% faster; for example, SPEED_MEDIUM 7 becomes 8.4 units per second.
				this.speed *= 1.2f;
				Vector3 direction = positionTo - positionFrom;
				transform.rotation = Quaternion.LookRotation(direction);
			}
		}

		//use update
		void Update()
		{
			if (hasInitialized && !hasArrived)
			{
				float step = speed * Time.deltaTime; // calculate distance to move
				// MoveTowards never passes the target, so the 0.1 arrival check below is met even
				// with large frame steps.
				transform.position = Vector3.MoveTowards(transform.position, positionTo, step);

				//calculate if we have arrived
				if (Vector3.Distance(transform.position, positionTo) < 0.1f)
				{
					hasArrived = true;
					CreateExplosion();
				}
			}
		}

		private void CreateExplosion()
		{
			if (ExplosionPrefab != null)
			{
				// The explosion appears at the exact target rather than at the last position, and
				// it keeps the projectile's rotation.
				Instantiate(ExplosionPrefab, positionTo, transform.rotation);		
			}
			Destroy(gameObject);
		}
	}
}
