/*
 * Keeps a route through a graph of Node objects, where each node follows LinkNodes[LinkIndex] as
 * its NextNode, and draws it as meshes. CreateLink walks forward from a node, activating nodes,
 * drawing each one's link mesh and queuing curve points, then CreatePath turns the queue into one
 * path mesh. UpdateLink turns a junction to its next choice by clearing the route from
 * CurrentNode, advancing the junction and rebuilding. Awake must run before Initialize, which
 * needs PathNavigation.instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathManager : MonoBehaviour {
    public Node StartNode;
    public GameObject NodeParent;

    [Range(0.01f, 1f)]
    public float CurveAmount = 1f;
    public float PathElevation = 0.001f;

    public GameObject Path;
    public Material PathMaterial;
    public AudioClip PathClick;
    public MeshBuilder meshBuilder;

    /// <summary>
    /// Nodes of the loop last gathered by AddLoopNode; ChangeLink steers away from them and clears
    /// the set when the changed node is in it.
    /// </summary>
    private HashSet<Node> activeLoop;
    private Node currentNode;
    /// <summary>
    /// Pruning state for the CurrentNode setter: toRemoveNode is the node just left,
    /// targetRemoveNode the node whose link back to it gets dropped, and pruning stops for good
    /// once removedFirstLink is set.
    /// </summary>
    private bool removedFirstLink;
    private Node targetRemoveNode;
    private Node toRemoveNode;

    private float gridSize;

    private float curveStep;
    private float stepSize;

    private Bezier beizer;

    private Mesh pathMesh;
    private MeshData pathMeshData;

    private MeshData linkMeshData = new MeshData(new Queue<Vector3>(), new Queue<Quaternion>());

    private PathNavigation pathNavigation;

    public static PathManager instance;

    public Node CurrentNode {
        get {
            return currentNode;
        }
        set {
            // When the current node is the pruning target, its link back to toRemoveNode is
            // dropped and the pair moves one node on. Example: Start→A→B with A linked to [Start,
            // B]: leaving A leaves [B], then leaving B drops A, until some node keeps two or more
            // links.
            if (!removedFirstLink && currentNode == targetRemoveNode && currentNode != null) {
                List<Node> temp = new List<Node>(currentNode.LinkNodes);
                temp.RemoveAt(System.Array.IndexOf(currentNode.LinkNodes, toRemoveNode));

                currentNode.LinkNodes = temp.ToArray();
                currentNode.LinkIndex = System.Array.IndexOf(currentNode.LinkNodes, currentNode.NextNode);

                toRemoveNode = currentNode;
                targetRemoveNode = currentNode.NextNode;

                // With fewer than three links the node is no longer a choice, so its arrow is
                // hidden and the link meshes here and at the previous node are redrawn without
                // touching the path.
                if (currentNode.LinkNodes.Length < 3) {
                    currentNode.directionIndicator.SetActive(false);

                    DrawLineLink(currentNode, currentNode.NextNode, false);
                    DrawLineLink(currentNode.PreviousNode, currentNode.PreviousNode.NextNode, false);
                }

                if (currentNode.LinkNodes.Length >= 2)
                    removedFirstLink = true;
            }
            currentNode = value;
        }
    }

    void Awake() {
        instance = this;

        beizer = new Bezier();
        beizer.Grid = Grid.Instance.transform;

        if (Path != null) {
            pathMesh = new Mesh();
            pathMeshData = new MeshData(new Queue<Vector3>(), new Queue<Quaternion>());

            Path.GetComponent<MeshFilter>().sharedMesh = pathMesh;
            Path.GetComponent<MeshRenderer>().material = PathMaterial;
        }

        activeLoop = new HashSet<Node>();
        CurrentNode = StartNode;

        curveStep = meshBuilder.CurveStep;
        // Spacing that makes t run from 0 to 1 in curveStep samples: curveStep 5 gives 0.25, so t
        // is 0, 0.25, 0.5, 0.75, 1.
        stepSize = 1 / (curveStep - 1);

        gridSize = Grid.Instance.GridSize;
        meshBuilder.Width /= 2;
        meshBuilder.Width *= gridSize;
    }

    public void Initialize() {
        pathNavigation = PathNavigation.instance;

        if (StartNode == null || StartNode.NodeType != NodeType.StartNode) {
            Debug.LogWarning("Unassigned Start Node in " + name);
            return;
        }
        // If the start's next node points straight back at it, that node is turned to another link
        // before the route is built.
        if (StartNode.NextNode == null)
            Debug.LogWarning("Start Node is not connected to any nodes");
        else if (StartNode.NextNode.NextNode == StartNode)
            ChangeLink(StartNode.NextNode);
        if (StartNode.LinkNodes.Length > 1)
            Debug.LogWarning("Start Node should not link to more than 1 node");

        targetRemoveNode = StartNode.NextNode;
        toRemoveNode = StartNode;

        CreateLink(StartNode);
        StartNode.PathTravelled = StartNode.PathPositions;

        Path.transform.position += new Vector3(0, PathElevation, 0);
        NodeParent.SetActive(false);
    }

    public void UpdateLink(Node selectedNode) {
        if (selectedNode != null && selectedNode.LinkNodes.Length > 2) {
            // Order matters: ClearLink deactivates the route from CurrentNode so CreateLink, which
            // walks only inactive nodes, can rebuild it with the new choice.
            ClearLink(CurrentNode);
            ChangeLink(selectedNode);
            CreateLink(CurrentNode);

            if (pathNavigation.GetFirstIndex() == 0 && CurrentNode.NodeType != NodeType.StartNode)
                pathNavigation.UpdatePath();

            AudioManager.instance.Play3DSoundFX(PathClick, selectedNode.transform.position, false);
        }
    }

    void ChangeLink(Node node) {
        // Advances cyclically, skipping the previous node at junctions, then a node in the active
        // loop. Example: links [P, X, Y], index 2, previous P: index 0 is P, so it moves to 1, X,
        // or to 2, Y, if X is in the loop.
        node.LinkIndex = (node.LinkIndex + 1) % node.LinkNodes.Length;
        node.NextNode = node.LinkNodes[node.LinkIndex];
        if (node.NextNode == node.PreviousNode && node.LinkNodes.Length > 2) {
            node.LinkIndex = (node.LinkIndex + 1) % node.LinkNodes.Length;
            node.NextNode = node.LinkNodes[node.LinkIndex];
        }

        if (activeLoop.Contains(node.NextNode)) {
            node.LinkIndex = (node.LinkIndex + 1) % node.LinkNodes.Length;
            node.NextNode = node.LinkNodes[node.LinkIndex];
        }

        if (activeLoop.Contains(node))
            activeLoop.Clear();

        CheckDirection(node);
    }

    void CreateLink(Node node) {
        // Ends at a node with no next node, or after reaching a node already on the route.
        while (!node.gameObject.activeSelf) {
            Node nextNode = node.NextNode;

            if (nextNode == null)
                break;

            node.gameObject.SetActive(true);
            node.transform.LookAt(nextNode.transform.position);
            DrawLineLink(node, nextNode, true);

            if (!nextNode.gameObject.activeSelf) {
                nextNode.PreviousNode = node;

                node = nextNode;
                CheckDirection(node);
            } else {
                // The next node is already on the route, so the route closes into a loop: each
                // node from there on is flagged IsLoop until an already flagged one is met.
                for (Node tempNode = nextNode; !tempNode.IsLoop; tempNode = tempNode.NextNode) {
                    tempNode.IsLoop = true;
                }
            }
        }

        if (Path != null) {
            CreatePath(node);
        }
    }

    void CheckDirection(Node node) {
        Node nextNode = node.NextNode;

        if (nextNode == null)
            return;

        // Two nodes pointing at each other would make a back-and-forth route, so the next node's
        // choice is advanced, and the check repeats down the chain while such pairs remain.
        while (nextNode.NextNode == node && nextNode.LinkNodes.Length >= 2) {
            nextNode.LinkIndex = (nextNode.LinkIndex + 1) % nextNode.LinkNodes.Length;
            nextNode.NextNode = nextNode.LinkNodes[nextNode.LinkIndex];

            node = node.NextNode;
            nextNode = node.NextNode;
        }
    }

    void ClearLink(Node node) {
        Node nextNode;
        while (node.gameObject.activeSelf) {
            nextNode = node.NextNode;
            if (nextNode == null)
                break;

            node.Deactivate();
            node = nextNode;
        }
    }

    void DrawLineLink(Node node, Node nextNode, bool completePath) {
        Vector3 nodePos = node.transform.position;
        Quaternion nodeRot = node.transform.rotation;
        Vector3 nextNodePos = nextNode.transform.position;

        float distNodeToNext = Vector3.Distance(nodePos, nextNodePos);
        // Fraction kept after cutting CurveAmount grid cells at the corner: distance 4, grid 1,
        // CurveAmount 1 gives 0.75, so Lerp with 0.25 lands 1 unit from the node. The linked ratio
        // cuts half a cell instead.
        float ratioNodeToNext = (distNodeToNext - (CurveAmount * gridSize)) / distNodeToNext;
        float ratioLinkedToNext = (distNodeToNext - (0.5f * gridSize)) / distNodeToNext;

        if (completePath)
            node.PathPositions.Clear();

        // Only a node with both neighbours gets a rounded corner: a Bezier from the previous-side
        // point through the node to the next-side point.
        if (node.PreviousNode != null && node.NextNode != null) {
            float distNodeToPrev = Vector3.Distance(nodePos, node.PreviousNode.transform.position);
            float ratioNodeToPrev = (distNodeToPrev - (CurveAmount * gridSize)) / distNodeToPrev;

            beizer.Points[0] = Vector3.Lerp(nodePos, node.PreviousNode.transform.position, 1 - ratioNodeToPrev);
            beizer.Points[2] = Vector3.Lerp(nodePos, nextNodePos, 1 - ratioNodeToNext);
            beizer.Points[1] = nodePos;

            if (node.LinkNodes.Length > 2) {
                linkMeshData.AddQueue(Vector3.Lerp(nodePos, nextNodePos, 1 - ratioLinkedToNext), nodeRot);
            } else {
                for (int i = 0; i < curveStep; i++) {
                    linkMeshData.AddQueue(beizer.GetPoint(i * stepSize), Quaternion.LookRotation(beizer.GetDirection(i * stepSize)));
                }
            }

            if (completePath) {
                for (int i = 0; i < curveStep; i++) {
                    pathMeshData.AddQueue(beizer.GetPoint(i * stepSize), Quaternion.LookRotation(beizer.GetDirection(i * stepSize)));
                    node.PathPositions.Add(beizer.GetPoint(i * stepSize));
                }
            }
        } else {
            linkMeshData.AddQueue(nodePos, nodeRot);

            if (completePath) {
                pathMeshData.AddQueue(nodePos, nodeRot);
                node.PathPositions.Add(nodePos);
            }
        }

        // The link stops short of the following node by the cut that node uses at its own corner,
        // unless it is the end node, which is reached exactly and given that single path position.
        if (node.NextNode.NodeType != NodeType.EndNode) {
            linkMeshData.AddQueue(Vector3.Lerp(nextNodePos, nodePos, 1 - ((node.NextNode.LinkNodes.Length <= 2) ? ratioNodeToNext : ratioLinkedToNext)), nodeRot);
        } else {
            linkMeshData.AddQueue(nextNodePos, nodeRot);

            if (completePath) {
                pathMeshData.AddQueue(nextNodePos, nodeRot);
                node.NextNode.PathPositions.Clear();
                node.NextNode.PathPositions.Add(nextNodePos);
            }
        }

        // Vertices are built relative to the node, the first dequeued point starting the strip,
        // and the indicator's rotation is reset so they are not turned again.
        meshBuilder.Initialize(linkMeshData.DequeuePos - nodePos, linkMeshData.DequeueRot);
        while (linkMeshData.Count != 0) {
            meshBuilder.AddTriangles(linkMeshData.DequeuePos - nodePos, linkMeshData.DequeueRot);
        }
        node.pathIndicator.transform.rotation = Quaternion.identity;
        meshBuilder.BuildMesh(node.pathIndicator.GetComponent<MeshFilter>().sharedMesh);
    }

    void CreatePath(Node node) {
        Vector3 queuedPos;

        // When the route closed into a loop, the corner at the next node is added so the drawn
        // path meets itself.
        if (node.IsLoop) {
            CreateCurve(node.transform.position, node.NextNode.transform.position, node.NextNode.NextNode.transform.position);
            for (int i = 0; i < curveStep; i++) {
                pathMeshData.AddQueue(beizer.GetPoint(i * stepSize), Quaternion.LookRotation(beizer.GetDirection(i * stepSize)));
            }
        }

        pathMesh.Clear();

        if (pathNavigation.GetFirstIndex() == 0)
            meshBuilder.Initialize(pathNavigation.GetFirstSlotT().position - transform.position, pathNavigation.GetFirstSlotT().rotation);
        else
            meshBuilder.Initialize(CurrentNode.PreviousNode.transform.position - transform.position, CurrentNode.PreviousNode.transform.rotation);

        while (pathMeshData.Count != 0) {
            queuedPos = pathMeshData.DequeuePos;
            meshBuilder.AddTriangles(queuedPos - transform.position, pathMeshData.DequeueRot);
        }

        transform.rotation = Quaternion.identity;
        meshBuilder.BuildMesh(pathMesh);
    }

    public void AddLoopNode(Node node) {
        Node startNode = node;

        activeLoop.Clear();
        // Follows NextNode until a node repeats, gathering the loop; the node just before the
        // start becomes the start's PreviousNode. Example A→B→C→A: adds A, B, C, sets
        // A.PreviousNode to C, stops at A, whose PathPositions become the curve C, A, B.
        while (!activeLoop.Contains(node)) {
            activeLoop.Add(node);
            node = node.NextNode;
            if (startNode == node.NextNode)
                startNode.PreviousNode = node;
        }

        node.PathPositions.Clear();
        CreateCurve(node.PreviousNode.transform.position, node.transform.position, node.NextNode.transform.position);
        for (int i = 0; i < curveStep; i++) {
            node.PathPositions.Add(beizer.GetPoint(i * stepSize));
        }
    }

    void CreateCurve(Vector3 front, Vector3 middle, Vector3 back) {
        float distMiddleToBack = Vector3.Distance(middle, back);
        float ratioMiddleToBack = (distMiddleToBack - (CurveAmount * gridSize)) / distMiddleToBack;

        float distMiddleToFront = Vector3.Distance(middle, front);
        float ratioMiddleToFront = (distMiddleToFront - (CurveAmount * gridSize)) / distMiddleToFront;

        beizer.Points[0] = Vector3.Lerp(middle, front, 1 - ratioMiddleToFront);
        beizer.Points[1] = middle;
        beizer.Points[2] = Vector3.Lerp(middle, back, 1 - ratioMiddleToBack);
    }
}
