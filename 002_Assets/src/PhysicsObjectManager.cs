/*
 * Caps the number of registered PhysicsObjects and cleans up the roots that held them. Once the
 * list holds more than the cap, adding another destroys the oldest. GameObjects registered on
 * their own are watched for five seconds. If a PhysicsObject under one of them registers in that
 * window, the root becomes tracked and is destroyed once it has no children.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class PhysicsObjectManager : RegistrySingleton<PhysicsObjectManager> {
	private List<PhysicsObject> objectList = new List<PhysicsObject>();
	private List<GameObject> rootObjectList = new List<GameObject>();
	private class ObjectLife
	{
		public ObjectLife(GameObject gameObject)
		{
			TheObject = gameObject;
			Life = 0.0f;
		}
		public GameObject TheObject {get; private set;}
		public float Life {get; private set;}
		
		public void Update()
		{
			Life += Time.deltaTime;
		}
	}
	private List<ObjectLife> watchedObjectList = new List<ObjectLife>();
	private const int maxPhysicsObjects = 10;
	private Shader shader;
	
	private void Add(PhysicsObject thePhysicsObject)
	{
		// Runs when more than ten are listed; destroying the oldest's GameObject makes its
		// OnDestroy deregister it, while an already destroyed entry is removed here directly.
		if(objectList.Count > maxPhysicsObjects)
		{
			PhysicsObject o = objectList[0];
			if(o != null)
			{
				Destroy(o.gameObject);
			}
			else
			{
				objectList.RemoveAt(0);
			}
		}
		objectList.Add(thePhysicsObject);
		
		GameObject rootObject = thePhysicsObject.transform.root.gameObject;
		if(!rootObjectList.Contains(rootObject))
		{
			// A root still on the watch list moves to the tracked roots once a PhysicsObject
			// appears under it.
			ObjectLife ol = watchedObjectList.FirstOrDefault(o => o.TheObject == rootObject);
			if(ol != null)
			{
				rootObjectList.Add(ol.TheObject);
				watchedObjectList.Remove(ol);
			}
		}
	}
	
	private void Remove(PhysicsObject thePhysicsObject)
	{
		objectList.Remove(thePhysicsObject);
	}
	
	private void Add(GameObject theObject)
	{
		watchedObjectList.Add(new ObjectLife(theObject));
	}
	void Start () {
		// Until Start runs, ReplacementShader returns null and PhysicsObject keeps its own shader.
		shader = Shader.Find("Transparent/Diffuse");
	}
	
	void Update () {
		// Iterates backwards so that RemoveAt does not shift entries not yet visited.
		for (int i = watchedObjectList.Count - 1;i >= 0;--i)
		{
			ObjectLife o = watchedObjectList[i];
			if(o.TheObject == null)
			{
				watchedObjectList.RemoveAt(i);
				continue;
			}
			o.Update();
			// Watched roots that gain no PhysicsObject within five seconds stop being watched.
			if(o.Life > 5.0f)
			{
				watchedObjectList.RemoveAt(i);
			}
		}
		for(int i = rootObjectList.Count - 1;i>= 0;--i)
		{
			GameObject o = rootObjectList[i];
			if(o == null)
			{
				rootObjectList.RemoveAt(i);
				continue;
			}
			// A tracked root left with no children, for example after all its physics objects
			// expire, is destroyed.
			if(o.transform.root.childCount == 0)
			{
				Destroy(o);
				rootObjectList.RemoveAt(i);
				continue;
			}
		}
	}
	public static void Register(PhysicsObject thePhysicsObject)
	{
		PhysicsObjectManager instance = RegistrySingleton<PhysicsObjectManager>.instance;
		// Unity's bool conversion is false for a missing or destroyed manager, so the call then
		// does nothing.
		if(instance) 
		{
			instance.Add(thePhysicsObject);
		}
	}
	public static void DeRegister(PhysicsObject thePhysicsObject)
	{
		PhysicsObjectManager instance = RegistrySingleton<PhysicsObjectManager>.instance;
		if(instance) 
		{
			instance.Remove(thePhysicsObject);
		}
	}
	public static void Register(GameObject theObject)
	{
		PhysicsObjectManager instance = RegistrySingleton<PhysicsObjectManager>.instance;
		if(instance) 
		{
			instance.Add(theObject);
		}
	}
	public static Shader ReplacementShader()
	{
		PhysicsObjectManager instance = RegistrySingleton<PhysicsObjectManager>.instance;
		return instance != null ? instance.shader : null;
	}
}
