// Stand-in for the Standard Assets utility scripts FollowTarget (keeps an object at a target's
// position plus an offset) and AutoMoveAndRotate (moves and spins an object at a steady rate).
using System;
using UnityEngine;

namespace UnityStandardAssets.Utility
{
	public class FollowTarget : MonoBehaviour
	{
		public Transform target;
		public Vector3 offset = new Vector3(0f, 7.5f, 0f);

		private void LateUpdate()
		{
			if (target != null)
				transform.position = target.position + offset;
		}
	}

	public class AutoMoveAndRotate : MonoBehaviour
	{
		public Vector3andSpace moveUnitsPerSecond = new Vector3andSpace();
		public Vector3andSpace rotateDegreesPerSecond = new Vector3andSpace();
		// Kept for the callers; the engine stand-in has one clock, so both cases use Time.deltaTime.
		public bool ignoreTimescale;

		private void Update()
		{
			float dt = Time.deltaTime;
			transform.Translate(moveUnitsPerSecond.value * dt, moveUnitsPerSecond.space);
			transform.Rotate(rotateDegreesPerSecond.value * dt, rotateDegreesPerSecond.space);
		}

		[Serializable]
		public class Vector3andSpace
		{
			public Vector3 value;
			public Space space = Space.Self;
		}
	}
}
