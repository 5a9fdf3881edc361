// Stand-in for Unity's NavMeshAgent: walks its transform straight to its destination, for running the scripts headless.
using System;

namespace UnityEngine
{
	public class NavMeshAgent : MonoBehaviour
	{
		public float speed = 3.5f;
		public bool updateRotation = true;
		// The destination, in public fields so clones keep it.
		public Vector3 destinationPoint;
		public bool destinationSet;

		// Without a destination, the agent's own position.
		public Vector3 destination
		{
			get { return destinationSet ? destinationPoint : transform.position; }
			set { destinationPoint = value; destinationSet = true; }
		}

		public float remainingDistance { get { return destinationSet ? Vector3.Distance(transform.position, destinationPoint) : 0f; } }

		public bool SetDestination(Vector3 target)
		{
			destination = target;
			return true;
		}

		void Update()
		{
			if (!destinationSet) return;
			Vector3 from = transform.position;
			float step = Math.Min(speed * Time.deltaTime, Vector3.Distance(from, destinationPoint));
			if (step <= 0f) return;
			Vector3 to = Vector3.MoveTowards(from, destinationPoint, step);
			transform.position = to;
			Vector3 flat = new Vector3(to.x - from.x, 0f, to.z - from.z);
			if (updateRotation && flat.magnitude > 1e-5f) transform.rotation = Quaternion.LookRotation(flat);
		}
	}
}
