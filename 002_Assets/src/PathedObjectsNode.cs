/*
 * Holds one point of a path as a singly linked node: a position, a handle and a link to the next
 * node, plus a list of prefab positions. Only the four [SerializeField] fields are stored by
 * Unity. Auto-properties such as Length, Direction, Orientation and GameObjects are not
 * serialised, so they are runtime state that must be set again after loading.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class PathedObjectsNode
{
    [SerializeField]
    private Vector3 m_position;

    [SerializeField]
    private PathedObjectsNode m_nextPoint;

    [SerializeField]
    private Vector3 m_handle;

    [SerializeField]
    private List<Vector3> m_prefabPositions = new List<Vector3>();

    public PathedObjectsNode(Vector3 nodePosition)
    {
        this.Position = nodePosition;
        // The handle starts at the node's own position, and Scale starts at one, so a new node has
        // no offset and no scaling.
        this.Handle = nodePosition;
        this.PrefabPositions = new List<Vector3>();
        this.Scale = Vector3.one;
    }

    public Vector3 Position
    {
        get
        {
            return this.m_position;
        }

        set
        {
            this.m_position = value;
        }
    }

    public PathedObjectsNode NextPoint
    {
        get
        {
            return this.m_nextPoint;
        }

        set
        {
            this.m_nextPoint = value;
        }
    }

    public Vector3 Handle
    {
        get
        {
            return this.m_handle;
        }

        set
        {
            this.m_handle = value;
        }
    }
    
    public float Length
    {
        get;
        set;
    }

    public Vector3 Direction
    {
        get;
        set;
    }

    public Vector3 Axes
    {
        get;
        set;
    }

    public Quaternion Orientation
    {
        get;
        set;
    }

    public Vector3 Scale
    {
        get;
        set;
    }

    /// <summary>
    /// Not set by the constructor, so it is null until assigned.
    /// </summary>
    public List<GameObject> GameObjects
    {
        get;
        set;
    }

    public int NumPrefabs
    {
        get;
        set;
    }

    public List<Vector3> PrefabPositions
    {
        get
        {
            return this.m_prefabPositions;
        }

        set
        {
            this.m_prefabPositions = value;
        }
    }
}
