/*
 * Moves an enemy through waypoints taken from the children of a pattern transform, named "0", "1"
 * and so on. Their positions are scaled by the enemy's local scale and offset from its start
 * position. Update advances a timer, and when the timer passes the time for the current leg,
 * reachNode snaps the enemy onto the node, applies that node's options, picks the next node and
 * calls setDestination to set velocity and acceleration. In INTERPOLATED mode the position is
 * instead read each frame from a chain of Path curves, each passing through three nodes. With
 * relativeLoop, each wrap-around shifts all nodes by a stored offset, so the pattern repeats
 * onward from where it ended.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Enemy
{
    public class FlyPatterns : MonoBehaviour
    {
        [System.Serializable]
        public class NodeOption
        {
            public int nodeIndex;
			public bool ignore = false;
			public float delay = 0;
            public float timeToReachNextNode = 0;
			public Vector3 scale;
			public Vector3 rotation;
		}

        /// <summary>
        /// Holds three nodes whose z component is reused as the time at which the curve passes
        /// them: 0, the time to reach the second node, and the whole duration.
        /// </summary>
        public class Path
        {
            public Vector3 firstNode, secondNode, thirdNode;
            public float pathDuration = 0;
			public int nextNode;

			private float timeToReachSecond;
			private int firstNodeIndex;
			
			public Path(Transform pattern, Vector3 localScale, int firstNodeIndex, Dictionary<int, NodeOption> nodeOptions, float defaultTimeToReach)
			{
				this.firstNodeIndex = firstNodeIndex;

				setPathDuration(firstNodeIndex, defaultTimeToReach, nodeOptions);				
				// The third node is also the next path's first node; if firstNodeIndex + 2 runs
				// past the last child, the curve closes back on node 0.
				nextNode = firstNodeIndex + 2 < pattern.childCount ? firstNodeIndex + 2 : 0;

				Vector3 firstNodeTemp = Vector3.Scale(pattern.Find(firstNodeIndex.ToString()).localPosition, localScale);
				Vector3 secondNodeTemp = Vector3.Scale(pattern.Find((firstNodeIndex + 1).ToString()).localPosition, localScale);
				Vector3 thirdNodeTemp = Vector3.Scale(pattern.Find(nextNode.ToString()).localPosition, localScale);

				firstNode = new Vector3(firstNodeTemp.x, firstNodeTemp.y, 0);
				secondNode = new Vector3(secondNodeTemp.x, secondNodeTemp.y, timeToReachSecond);
				thirdNode = new Vector3(thirdNodeTemp.x, thirdNodeTemp.y, pathDuration);
			}

			/// <summary>
			/// Quadratic Lagrange interpolation in time z through the three nodes. At z =
			/// timeToReachSecond, L1 is 1 and the others are 0, so the point is exactly the second
			/// node. Returning it as a Vector2 drops z.
			/// </summary>
			public Vector2 interpolatePoint(float z)
			{				
				float L0 = (((z - secondNode.z) / (firstNode.z - secondNode.z)) * ((z - thirdNode.z) / (firstNode.z - thirdNode.z)));
				float L1 = (((z - firstNode.z) / (secondNode.z - firstNode.z)) * ((z - thirdNode.z) / (secondNode.z - thirdNode.z)));
				float L2 = (((z - firstNode.z) / (thirdNode.z - firstNode.z)) * ((z - secondNode.z) / (thirdNode.z - secondNode.z)));
				Vector3 point = L0 * firstNode + L1 * secondNode + L2 * thirdNode;				
				
				return point;
			}

			public void reloadNodes(List<Vector3> nodes)
			{
				Vector3 firstNodeTemp = nodes[firstNodeIndex];
				Vector3 secondNodeTemp = nodes[firstNodeIndex + 1];
				Vector3 thirdNodeTemp = nodes[nextNode];

				firstNode = new Vector3(firstNodeTemp.x, firstNodeTemp.y, 0);
				secondNode = new Vector3(secondNodeTemp.x, secondNodeTemp.y, timeToReachSecond);
				thirdNode = new Vector3(thirdNodeTemp.x, thirdNodeTemp.y, pathDuration);
			}
			
			/// <summary>
			/// The duration is the sum of two legs, each taken from the node's option if non-zero,
			/// else the default. With default 1 and node 0 set to 0.5, the second node is reached
			/// at 0.5 and the path lasts 1.5.
			/// </summary>
			private void setPathDuration(int firstNodeIndex, float defaultTimeToReach, Dictionary<int, NodeOption> nodeOptions)
			{
				if (nodeOptions.ContainsKey(firstNodeIndex) && nodeOptions[firstNodeIndex].timeToReachNextNode != 0)
				{
					pathDuration += nodeOptions[firstNodeIndex].timeToReachNextNode;
					timeToReachSecond = nodeOptions[firstNodeIndex].timeToReachNextNode;
				}
				else
				{
					pathDuration += defaultTimeToReach;
					timeToReachSecond = defaultTimeToReach;
				}

				if (nodeOptions.ContainsKey(firstNodeIndex + 1) && nodeOptions[firstNodeIndex + 1].timeToReachNextNode != 0)
				{
					pathDuration += nodeOptions[firstNodeIndex + 1].timeToReachNextNode;
				}
				else
				{
					pathDuration += defaultTimeToReach;
				}
			}
		}

		public enum MovementType { ACCELERATED, CONSTANT, INTERPOLATED}		

		private List<Vector3> nodes = new List<Vector3>();
		private Dictionary<int, NodeOption> nodeOptionsMap = new Dictionary<int, NodeOption>();
		private List<Path> paths = new List<Path>();
		public Transform pattern;
        public MovementType movementType;
        public float curveRatio;
		public bool relativeLoop;
        public List<NodeOption> nodeOptions;
		public float timeToReachNode = 1.0f;

		private int currentNode;
		private int nextNode;
		private int currentPath;
		private Vector3 initialPosition, lastNode;
		private float timeElapsed;
		private Vector2 velocity;
		private float defaultTimeToReachNode;
        private float delay;
		private bool dead;
		private Vector2 accel;

		private void Start()
		{
			if (movementType != MovementType.INTERPOLATED)
			{
				// Starting the timer full makes the first Update call reachNode at once, which
				// places the enemy on node 0 and sets the first velocity.
				timeElapsed = timeToReachNode;
			}			
			
			initialPosition = transform.position;
			defaultTimeToReachNode = timeToReachNode;

			foreach (NodeOption nodeOption in nodeOptions)
			{
				nodeOptionsMap[nodeOption.nodeIndex] = nodeOption;
			}

			for (int i = 0; i < pattern.childCount; i++)
			{
				Transform node = pattern.Find(i.ToString());

				nodes.Add(Vector3.Scale(node.localPosition, transform.localScale));

				if (movementType == MovementType.INTERPOLATED)
				{
					// Starts a path at node 0 and then at each node where the previous path ended,
					// as long as another node follows, so paths share end nodes: 0-1-2, then
					// 2-3-4.
					if (paths.Count == 0 || (paths[paths.Count - 1].nextNode == i && i + 1 < pattern.childCount))
					{
						try
						{
							paths.Add(new Path(pattern, transform.localScale, i, nodeOptionsMap, defaultTimeToReachNode));						 
						}
						catch (Exception)
						{
							// Find returns null for a missing child, so the constructor throws and
							// the failure is reported as an incomplete path.
							throw new Exception("Incomplete Path");
						}						
					}
				}
			}			
			
			if (relativeLoop && movementType != MovementType.INTERPOLATED)
			{
				lastNode = nodes[nodes.Count - 1];
			}
			else if(movementType == MovementType.INTERPOLATED)
			{
				nextNode = this.getNextNode(currentNode);
				// In INTERPOLATED mode the loop offset is the node where the last path ends.
				lastNode = nodes[paths[paths.Count - 1].nextNode];
				timeToReachNode = paths[this.currentPath].pathDuration;
			}
		}

		private void Update()
		{
			if (!this.dead)
			{
				if (delay > 0)
				{
					delay -= Time.deltaTime;
					// setDestination returns while the delay is still positive, so velocity is set
					// on the frame the delay runs out; the timer does not advance while waiting.
					this.setDestination();
				}
				else
				{
					if (movementType == MovementType.INTERPOLATED)
					{
						transform.localPosition = initialPosition + (Vector3)paths[this.currentPath].interpolatePoint(this.timeElapsed);						
					}
					else
					{
						velocity += accel * Time.deltaTime;
						transform.Translate(velocity * Time.deltaTime);
					}

					this.timeElapsed += Time.deltaTime;

					if (this.timeElapsed >= this.timeToReachNode)
					{
						this.reachNode();
					}
				}
			}
		}

		private void reachNode()
		{
			this.currentNode = this.nextNode;
			// Only INTERPOLATED mode reads the path index.
			this.currentPath = (this.currentPath + 1 == this.paths.Count ? 0 : this.currentPath + 1);
			// Snapping onto the node removes the drift left by frame-by-frame integration of
			// velocity.
			transform.localPosition = this.initialPosition + this.nodes[this.currentNode];
			if (this.movementType == MovementType.CONSTANT)
			{
				// ACCELERATED keeps the old velocity because setDestination uses its direction to
				// start the next leg.
				this.velocity = Vector2.zero;
			}
			this.setNodeOptions();
			this.timeElapsed = 0.0f;
			this.nextNode = this.getNextNode(this.currentNode);
			
			if (relativeLoop)
			{
				// A wrap is detected when the next index is lower than the current one, such as 3
				// to 0 with four nodes, or when the path index has returned to 0.
				if ((this.movementType != MovementType.INTERPOLATED && this.nextNode < this.currentNode) || (this.movementType == MovementType.INTERPOLATED && this.currentPath == 0))
				{
					this.resetNodes(lastNode);
				}
			}
			this.setDestination(); 
		}

		private int getNextNode(int currentNode)
		{
			int nextOnIndex;
			if (movementType != MovementType.INTERPOLATED)
			{
				nextOnIndex = currentNode + 1 == nodes.Count ? 0 : currentNode + 1;			
				// An ignored node is skipped by recursing to the index after it.
				if (nodeOptionsMap.ContainsKey(nextOnIndex) && nodeOptionsMap[nextOnIndex].ignore)
				{
					nextOnIndex = getNextNode(nextOnIndex);
				}			
			}
			else
			{
				nextOnIndex = paths[this.currentPath].nextNode;
			}
			
			return nextOnIndex;
		}

		private void setNodeOptions()
		{
			if (nodeOptionsMap.ContainsKey(this.currentNode) && this.movementType != MovementType.INTERPOLATED)
			{
				// Rotation is applied even when left at zero, which resets it.
				transform.localEulerAngles = nodeOptionsMap[this.currentNode].rotation;
				if(nodeOptionsMap[this.currentNode].scale != Vector3.zero)
				{
					transform.localScale = nodeOptionsMap[this.currentNode].scale;
				}				
				this.timeToReachNode = nodeOptionsMap[this.currentNode].timeToReachNextNode;
				this.timeToReachNode = (this.timeToReachNode == 0 ? this.defaultTimeToReachNode : this.timeToReachNode);
				this.delay = nodeOptionsMap[this.currentNode].delay;
			}
			else if(this.movementType != MovementType.INTERPOLATED)
			{				
				this.timeToReachNode = this.defaultTimeToReachNode;
			}
			else
			{
				this.timeToReachNode = this.paths[this.currentPath].pathDuration;
			}
		}
		
		/// <summary>
		/// Adds the offset to every node, restarts the current and next indices at node 0 and at 1
		/// or the first path's end, then has each path re-read its nodes from the shifted list.
		/// </summary>
		private void resetNodes(Vector3 node)
		{
			for (int i = 0; i < nodes.Count; i++)
			{
				nodes[i] += node;
			}
			
			this.currentNode = 0;
			this.currentPath = 0;	

			this.nextNode = (this.movementType != MovementType.INTERPOLATED ? 1 : paths[this.currentPath].nextNode);

			foreach (Path path in paths)
			{
				path.reloadNodes(nodes);
			}
		}

		private void setDestination()
		{
            if (this.delay > 0)
            {
                return;
            }            			
			else if (movementType == MovementType.INTERPOLATED)
			{
				accel = Vector2.zero;
				velocity = Vector2.zero;
			}
			else if (movementType == MovementType.CONSTANT)
			{
				// Constant speed that covers the leg exactly in timeToReachNode.
				velocity = (nodes[this.nextNode] - nodes[currentNode]) / this.timeToReachNode;
			}
			else
			{				
				// Starts with the previous direction scaled by curveRatio, then picks an
				// acceleration a with v0*T + a*T*T/2 equal to the leg, so the motion curves but
				// still ends on the node. For leg (4,0), T 2 and v0 (1,0), a is (1,0), and 1*2 +
				// 1*4/2 = 4.
				Vector3 triangulateVelocity = velocity.normalized * this.curveRatio;
				accel = 2 * (((nodes[this.nextNode] - nodes[this.currentNode]) / this.timeToReachNode) - triangulateVelocity) / this.timeToReachNode;
				velocity = triangulateVelocity;
			}
		}

		private void OnDeath()
		{
			// The dead flag stops all movement in Update.
			this.dead = true;
			this.velocity = new Vector2(0,0);
		}
    }
}
