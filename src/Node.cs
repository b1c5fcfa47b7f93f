/*
 * A waypoint in a path graph. Each node keeps its possible LinkNodes and a chosen NextNode, along
 * with lists of path positions. Awake sets the default route, an optional trigger collider and the
 * indicators, then deactivates the object, so nodes start hidden. OnDrawGizmos draws the node and
 * its links in the editor when its parent Grid enables it.
 */
using System.Collections.Generic;
using UnityEngine;

public enum NodeType { LinkNode, IntersectionNode, EndNode, StartNode }

public class Node : MonoBehaviour
{
	public Node PreviousNode, NextNode;
	public bool IsLoop;
	public int LinkIndex;
	public Node[] LinkNodes;
	public Node NodeTravelled;

	public NodeType NodeType = NodeType.LinkNode;
	public List<Vector3> PathPositions = new List<Vector3>();
	public List<Vector3> PathTravelled = new List<Vector3>();

	public GameObject directionIndicator;
	public GameObject pathIndicator;

	public int Selected;

	private Color defaultColor;

	private Transform parentGridT;

	private Grid parentGrid;

	private void Awake()
	{
		// Grid.Instance must exist before any node's Awake runs.
		float gridSize = Grid.Instance.GridSize;

		// End nodes get an empty link array and never pick a NextNode. Other nodes with links
		// default to the first one.
		if (NodeType == NodeType.EndNode)
		{
			LinkNodes = new Node[0];
		}
		else if(LinkNodes.Length > 0)
		{
			LinkIndex = 0;
			NextNode = LinkNodes[LinkIndex];
		}

		// Only nodes with more than two links get a trigger sphere, with a radius of half the grid
		// size.
		if (LinkNodes.Length > 2)
		{
			SphereCollider sphereCollider;
			if (gameObject.GetComponent<SphereCollider>() != null)
			{
				sphereCollider = gameObject.GetComponent<SphereCollider>();
			}
			else
			{
				sphereCollider = gameObject.AddComponent<SphereCollider>();
			}
			sphereCollider.center = Vector3.zero;
			sphereCollider.radius = (gridSize / 2f);
			sphereCollider.isTrigger = true;
		}

		// The direction indicator appears only on start or intersection nodes with more than two
		// links, scaled to the grid size.
		if (NodeType == NodeType.LinkNode || NodeType == NodeType.EndNode || LinkNodes.Length <= 2)
		{
			directionIndicator.SetActive(false);
		}
		else { 
			directionIndicator.SetActive(true);
			directionIndicator.transform.localScale = new Vector3(gridSize, gridSize, gridSize);
		}

		// Gives each node its own empty mesh for the path indicator.
		pathIndicator.GetComponent<MeshFilter>().sharedMesh = new Mesh();
		gameObject.SetActive(false);
	}

	private void OnDrawGizmos()
	{
		// The parent Grid is found once by walking up the ancestors and then cached.
		if (parentGrid == null)
        {
			parentGridT = transform.parent;
			while (parentGrid == null && parentGridT != null)
			{
				parentGrid = parentGridT.GetComponent<Grid>();
				parentGridT = parentGridT.parent;
			}
		}
		if (parentGrid != null)
		{ 
			if (parentGrid.ShowNodeGizmos) { 
				defaultColor = Gizmos.color;
				// Colour priority: Selected 1 is green, 2 is red, then link nodes cyan, end nodes
				// magenta and linkless nodes yellow. Otherwise the current gizmo colour is used.
				if (Selected == 1)
				{
					Gizmos.color = Color.green;
				}
				else if (Selected == 2)
				{
					Gizmos.color = Color.red;
				}
				else if (NodeType == NodeType.LinkNode)
				{
					Gizmos.color = Color.cyan;
				}
				else if (NodeType == NodeType.EndNode)
				{
					Gizmos.color = Color.magenta;
				}
				else if (LinkNodes.Length == 0)
				{
					Gizmos.color = Color.yellow;
				}

				Gizmos.DrawSphere(transform.position, Grid.Instance.GridSize / 2f);
				Gizmos.color = defaultColor;

				foreach (Node n in LinkNodes)
				{
					if (n != null)
					{
						Gizmos.DrawLine(transform.position, n.transform.position);
					}
				}

				// A short yellow ray drawn slightly above the node shows its forward direction.
				Vector3 pos = new Vector3(transform.position.x, transform.position.y + .1f, transform.position.z);
				defaultColor = Gizmos.color;
				Gizmos.color = Color.yellow;
				Gizmos.DrawRay(pos, transform.forward * 1);

				Gizmos.color = defaultColor;
			}
		}
	}

	public void Deactivate()
	{
		// Clears the loop flag and hides the node again.
		IsLoop = false;
		gameObject.SetActive(false);
	}
}
