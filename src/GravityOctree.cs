/*
 * Builds a Barnes–Hut octree over a container's direct children, so gravity sums can treat distant
 * groups of bodies as one mass. The constructor fits a cube around the active children and offers
 * every child with a GravityHandler to the root. Each node keeps a running total mass and
 * mass-weighted centre of mass of what it accepted. A node holds one body in its list until a
 * second arrives, then splits into eight octants and pushes both down; at depth zero, bodies just
 * accumulate in the list. GravityHandler reads Root, region sizes and centres, and each node's
 * list and octants.
 */
using System.Collections.Generic;
using UnityEngine;

// https://en.wikipedia.org/wiki/Barnes%E2%80%93Hut_simulation

public class GravityOctree
{
    /// <summary>
    /// GravityHandler.Update builds a fresh tree each call rather than updating this one.
    /// </summary>
    public GravityOctreeNode Root;

    /// <summary>
    /// maximumDepth caps how many times nodes may divide; GravityHandler passes 20.
    /// </summary>
    public GravityOctree(GameObject container, int maximumDepth)
    {
        float xMin = float.PositiveInfinity;
        float xMax = float.NegativeInfinity;
        float yMin = float.PositiveInfinity;
        float yMax = float.NegativeInfinity;
        float zMin = float.PositiveInfinity;
        float zMax = float.NegativeInfinity;

        // Get all mins and maxes
        foreach (Transform child in container.transform)
        {
            if (!child.gameObject.activeSelf)
            {
                continue;
            }

            Vector3 position = child.position;
            if (position.x > xMax)
            {
                xMax = position.x;
            }
            if (position.x < xMin)
            {
                xMin = position.x;
            }
            if (position.y > yMax)
            {
                yMax = position.y;
            }
            if (position.y < yMin)
            {
                yMin = position.y;
            }
            if (position.z > zMax)
            {
                zMax = position.z;
            }
            if (position.z < zMin)
            {
                zMin = position.z;
            }
        }

        // Expand the box slightly, to not make the borders divide exactly
        xMax += 0.1f;
        yMax += 0.1f;
        zMax += 0.1f;

        // Make the region into a cube - the octree only works like this, so it's better to expand the region
        float cubeSize = Mathf.Max(new float[] { xMax - xMin, yMax - yMin, zMax - zMin });
        // The cube grows from the minimum corner: extents 10, 4 and 2 become a 10-wide cube,
        // stretched along +y and +z only.
        xMax = xMin + cubeSize;
        yMax = yMin + cubeSize;
        zMax = zMin + cubeSize;

        Root = new GravityOctreeNode(
            null,
            maximumDepth,
            xMin,
            xMax,
            yMin,
            yMax,
            zMin,
            zMax
        );

        // Unlike the bounds pass, this does not skip inactive children; one lying outside the cube
        // is rejected by SetChild's Contains check.
        foreach (Transform child in container.transform)
        {
            if (child.gameObject.GetComponent<GravityHandler>())
            {
                Root.SetChild(child.gameObject.GetComponent<GravityHandler>());
            }
        }
    }

    /// <summary>
    /// Logs the tree structure produced by ToJSONString.
    /// </summary>
    public void DebugPrint()
    {
        Debug.Log(Root.ToJSONString());
    }
}

/// <summary>
/// One cube of the tree: either a leaf list of handlers or eight octant sub-nodes, plus aggregate
/// mass data for everything accepted into it.
/// </summary>
public class GravityOctreeNode
{
    /// <summary>
    /// For the first body accepted, this is simply that body's position.
    /// </summary>
    public Vector3 CentreOfMass;
    public float TotalMass = 0;

    private GravityOctreeNode parent;
    /// <summary>
    /// Null until Divide runs; once set, every later insert goes to these eight octants.
    /// </summary>
    private GravityOctreeNode[] nodes;
    private GravityOctreeRegion region;
    /// <summary>
    /// Null until the first insert, and emptied when the node divides, so a divided node keeps an
    /// empty list.
    /// </summary>
    private List<GravityHandler> children;

    /// <summary>
    /// Levels of division still allowed below this node; each octant gets one less, and at zero,
    /// bodies pile up in children.
    /// </summary>
    private int maximumDepth;

    public GravityOctreeNode(GravityOctreeNode parent, int maximumDepth, float xMin, float xMax, float yMin, float yMax, float zMin, float zMax)
    {
        this.parent = parent;
        this.maximumDepth = maximumDepth;
        SetRegion(
            xMin,
            xMax,
            yMin,
            yMax,
            zMin,
            zMax
        );
    }

    public GravityOctreeNode[] GetChildrenNodes()
    {
        return nodes;
    }

    public GravityOctreeNode GetParentNode()
    {
        return parent;
    }

    public GravityOctreeRegion GetRegion()
    {
        return region;
    }

    public List<GravityHandler> GetChildren()
    {
        return children;
    }

    /// <summary>
    /// Inserts recursively. A position outside this region is ignored, which is how each octant
    /// keeps only its own bodies when a parent offers a body to all eight.
    /// </summary>
    public void SetChild(GravityHandler child)
    {
        if (child == null)
        {
            return;
        }

        if (!region.Contains(child.transform.position))
        {
            return;
        }

        // Example: mass 2 at the origin plus mass 1 at (3,0,0) gives (0*2 + 3*1) / 3 = (1,0,0),
        // with TotalMass becoming 3.
        if (children == null)
        {
            children = new List<GravityHandler>();
            CentreOfMass = child.transform.position;
        }
        else
        {
            // Find the new Centre Of Masses

            // Multiple by total mass to remove division
            CentreOfMass *= TotalMass;

            // Add the new mass component
            CentreOfMass += child.transform.position * child.Mass;

            // Add all this up, divided by new total mass
            CentreOfMass *= (1 / (TotalMass + child.Mass));
        }

        // Keep a total mass, used for gravity calcualtions
        TotalMass += child.Mass;

        // If we can't divide anymore, add it as a child
        if (maximumDepth <= 0 || (children.Count == 0 && nodes == null))
        {
            // Reached by the first body in an undivided node, or by every body once depth reaches
            // zero.
            children.Add(child);
            return;
        }

        // Divide if not yet divided
        if (nodes == null)
        {
            // A second body has arrived, so the node splits; both the new body and the one already
            // listed are pushed down below.
            Divide();
        }

        if (nodes == null)
        {
            return;
        }

        // Let child set in new node
        foreach (var node in nodes)
        {
            // Each octant rejects bodies outside its bounds; because Contains is inclusive, a body
            // on a shared face is accepted by both neighbours.
            node.SetChild(child);

            // Set old children in new node (only happens when diving)
            foreach (var otherChild in children)
            {
                node.SetChild(otherChild);
            }
        }

        // Clear node children (now parsed into child nodes)
        children.Clear();
    }

    /// <summary>
    /// If the node was already divided, Divide builds eight fresh, empty octants for the new
    /// bounds, and the bodies held in the old octants are not carried over.
    /// </summary>
    public void SetRegion(float xMin, float xMax, float yMin, float yMax, float zMin, float zMax)
    {
        region = new GravityOctreeRegion(
            xMin,
            xMax,
            yMin,
            yMax,
            zMin,
            zMax
        );

        if (nodes != null)
        {
            Divide();
        }
    }

    /// <summary>
    /// Splits at the midpoints. In the index, 1 marks upper x, 2 upper y and 4 upper z, so nodes[5]
    /// is upper x and z, lower y. Does nothing at depth zero.
    /// </summary>
    public void Divide()
    {
        if (maximumDepth <= 0)
        {
            return;
        }

        float xMiddle = (region.xMin + region.xMax) / 2.0f;
        float yMiddle = (region.yMin + region.yMax) / 2.0f;
        float zMiddle = (region.zMin + region.zMax) / 2.0f;

        nodes = new GravityOctreeNode[8];

        nodes[0] = new GravityOctreeNode(
            this,
            maximumDepth - 1,
            region.xMin,
            xMiddle,
            region.yMin,
            yMiddle,
            region.zMin,
            zMiddle
        );

        nodes[1] = new GravityOctreeNode(
            this,
            maximumDepth - 1,
            xMiddle,
            region.xMax,
            region.yMin,
            yMiddle,
            region.zMin,
            zMiddle
        );

        nodes[2] = new GravityOctreeNode(
            this,
            maximumDepth - 1,
            region.xMin,
            xMiddle,
            yMiddle,
            region.yMax,
            region.zMin,
            zMiddle
        );

        nodes[3] = new GravityOctreeNode(
            this,
            maximumDepth - 1,
            xMiddle,
            region.xMax,
            yMiddle,
            region.yMax,
            region.zMin,
            zMiddle
        );

        nodes[4] = new GravityOctreeNode(
            this,
            maximumDepth - 1,
            region.xMin,
            xMiddle,
            region.yMin,
            yMiddle,
            zMiddle,
            region.zMax
        );

        nodes[5] = new GravityOctreeNode(
            this,
            maximumDepth - 1,
            xMiddle,
            region.xMax,
            region.yMin,
            yMiddle,
            zMiddle,
            region.zMax
        );

        nodes[6] = new GravityOctreeNode(
            this,
            maximumDepth - 1,
            region.xMin,
            xMiddle,
            yMiddle,
            region.yMax,
            zMiddle,
            region.zMax
        );

        nodes[7] = new GravityOctreeNode(
            this,
            maximumDepth - 1,
            xMiddle,
            region.xMax,
            yMiddle,
            region.yMax,
            zMiddle,
            region.zMax
        );
    }

    /// <summary>
    /// Produces an indented, brace-delimited text dump of the tree, not strict JSON.
    /// </summary>
    public string ToJSONString()
    {
        return ToJSONString(0);
    }

    /// <summary>
    /// Objects counts only this node's own list. An octant with neither sub-nodes nor listed bodies
    /// counts as empty and is not printed; the rest are printed comma-separated, two tabs deeper.
    /// </summary>
    private string ToJSONString(int indentation)
    {
        int gravityHandlers = 0;
        if (children != null)
        {
            gravityHandlers = children.Count;
        }

        int emptyNodes = 0, nonEmptyNodes = 0;
        if (nodes != null)
        {
            foreach (var node in nodes)
            {
                if (node.nodes == null && (node.children == null || node.children.Count == 0))
                {
                    emptyNodes++;
                }
                else
                {
                    nonEmptyNodes++;
                }
            }
        }

        string kvs = string.Empty;

        for (int i = 0; i < indentation; i++)
        {
            kvs += "\t";
        }
        kvs += "Node {\n";

        for (int i = 0; i < indentation+1; i++)
        {
            kvs += "\t";
        }
        kvs += "Objects : " + gravityHandlers + ", \n";

        for (int i = 0; i < indentation+1; i++)
        {
            kvs += "\t";
        }
        kvs += "Empty-Node-Count : " + emptyNodes + ", \n";

        for (int i = 0; i < indentation+1; i++)
        {
            kvs += "\t";
        }
        kvs += "Non-Empty-Node-Count : " + nonEmptyNodes + ", \n";

        if (nonEmptyNodes > 0)
        {
            for (int i = 0; i < indentation+1; i++)
            {
                kvs += "\t";
            }
            kvs += "Non-Empty-Nodes : \n";

            bool isFirst = true;
            foreach (var node in nodes)
            {
                if (node.nodes == null && (node.children == null || node.children.Count == 0))
                {
                    continue;
                }

                if (isFirst)
                {
                    kvs += node.ToJSONString(indentation+2);
                    isFirst = false;
                }
                else
                {
                    kvs += ",\n" + node.ToJSONString(indentation+2);
                }
            }
        }

        kvs += "\n";

        for (int i = 0; i < indentation; i++)
        {
            kvs += "\t";
        }
        kvs += "}";

        return kvs;
    }
}

/// <summary>
/// SideLength comes from the x extent alone, which matches the other extents only when the box is a
/// cube, as the octree makes it.
/// </summary>
public struct GravityOctreeRegion
{
    public float xMin, xMax, yMin, yMax, zMin, zMax;
    public float SideLength;
    public Vector3 Center;

    public GravityOctreeRegion(float xMin, float xMax, float yMin, float yMax, float zMin, float zMax)
    {
        this.xMin = xMin;
        this.xMax = xMax;
        this.yMin = yMin;
        this.yMax = yMax;
        this.zMin = zMin;
        this.zMax = zMax;

        SideLength = xMax - xMin;
        Center = new Vector3((xMin + xMax) / 2.0f, (yMin + yMax) / 2.0f, (zMin + zMax) / 2.0f);
    }

    public bool Contains(Vector3 point)
    {
        return Contains(point.x, point.y, point.z);
    }

    public bool Contains(float x, float y, float z)
    {
        // Bounds are inclusive at both ends.
        return x >= xMin && x <= xMax && y >= yMin && y <= yMax && z >= zMin && z <= zMax;
    }
}
