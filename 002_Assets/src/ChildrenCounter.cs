/*
 * Logs the total number of descendant transforms under this object at Start and again every frame,
 * along with the previous frame's count.
 */
using UnityEngine;

public class ChildrenCounter : MonoBehaviour
{
    public ChildrenCounter()
    {
    }

    private void Start()
    {
        m_LastCount = 0;
        int count = CountChildren(transform);
        Debug.Log("Start Children Count: " + count.ToString());
        m_LastCount = count;
    }

    private void Update()
    {
        int count = CountChildren(transform);
        Debug.Log("Update Children Count: " + count.ToString() + " Previous Count: " + m_LastCount.ToString());
        m_LastCount = count;
    }

    /// <summary>
    /// Counts depth-first, so each child adds one plus its own descendants; a single child with two
    /// grandchildren gives 3.
    /// </summary>
    private int CountChildren(Transform parentTransform)
    {
        int nNumChildren = 0;
        foreach (Transform childTransform in parentTransform)
        {
            nNumChildren += 1;
            nNumChildren += CountChildren(childTransform);
        }
        return nNumChildren;
    }
    private int m_LastCount;
}
