/*
 * Spawns tutorial pointers from a prefab, parents them under this object and records each one with
 * the MonoBehaviour that asked for it, so pointers can be hidden, shown or removed per owner.
 * Removing a pointer hides it and drops it from the list without destroying it. Only
 * RemoveAllPointers destroys GameObjects, and only those still listed. A static Instance is set in
 * Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITutorialPointerManager : MonoBehaviour
{
    public GameObject pointerPrefab;
    private List<KeyValuePair<MonoBehaviour, UITutorialPointer>> pointers = new List<KeyValuePair<MonoBehaviour, UITutorialPointer>>();

    public static UITutorialPointerManager Instance { get; private set; }

    private void Start()
    {
        Instance = this;
    }

    public void HideAll()
    {
        foreach (KeyValuePair<MonoBehaviour, UITutorialPointer> p in pointers)
        {
            p.Value.Hide();
        }
    }
	
	public void AddPointers(MonoBehaviour owner, UITutorialPointer.Config[] configs)
    {
        foreach (UITutorialPointer.Config c in configs)
        {
            AddPointer(owner, c);
        }
    }

    public void AddPointer(MonoBehaviour owner, UITutorialPointer.Config config)
    {
        UITutorialPointer p = (Instantiate(pointerPrefab, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<UITutorialPointer>();

        this.pointers.Add(new KeyValuePair<MonoBehaviour, UITutorialPointer>(owner, p));

        p.transform.parent = this.transform;
        p.Show(config);
    }

    public void RemovePointer(UITutorialPointer pointer)
    {
        UITutorialPointer _pointer = pointer;
        _pointer.Hide();

        // Find returns a default pair when nothing matches, so an untracked pointer is hidden and
        // the list is left unchanged.
        pointers.Remove(pointers.Find((KeyValuePair<MonoBehaviour, UITutorialPointer> p) => { return p.Value == _pointer; }));
    }

    public void RemovePointers(MonoBehaviour owner)
    {
        MonoBehaviour _owner = owner;
        // FindAll copies the matches into a separate list, so RemovePointer can change pointers
        // while this loop walks the copy.
        var ptrs = pointers.FindAll((KeyValuePair<MonoBehaviour, UITutorialPointer> p) => { return p.Key == _owner; });
        foreach (KeyValuePair<MonoBehaviour, UITutorialPointer> p in ptrs)
        {
            RemovePointer(p.Value);
        }
    }

    public void RemoveAllPointers()
    {
        HideAll();
        foreach (KeyValuePair<MonoBehaviour, UITutorialPointer> p in pointers)
        {
            Destroy(p.Value.gameObject);
        }
        pointers.Clear();
    }

    public void ShowPointer(UITutorialPointer pointer)
    {
        pointer.Show();
    }

    public void ShowAllPointers()
    {
        foreach (KeyValuePair<MonoBehaviour, UITutorialPointer> p in pointers)
        {
            p.Value.Show();
        }
    }
    
    private void OnDestroy()
    {
        RemoveAllPointers();
        // Cleared only if it still points here, so a newer manager's Instance survives.
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
