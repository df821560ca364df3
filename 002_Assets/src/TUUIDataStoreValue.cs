/*
 * Mirrors one store path onto a public property or field of a component, or of its own GameObject
 * when no component is set, using reflection. Start subscribes through the path setter, which also
 * replaces "<ObjectName>" with the GameObject's name, and OnDestroy unsubscribes by setting the
 * path to null. Each change is kept in currentValue and, when a member name is set, written to
 * that member. Subclasses override OnValueChanged to change the value first.
 */
using System;
using System.Reflection;
using UnityEngine;
using Logging;

public abstract class TUUIDataStoreBaseValue : MonoBehaviour
{
    /// <summary>
    /// Lets code use the path without knowing the value type; this base version returns null and
    /// ignores assignment.
    /// </summary>
    public virtual string path
    {
        get { return null; }
        set { }
    }
}

[System.Serializable]
public class TUUIDataStoreValue<T> : TUUIDataStoreBaseValue
{
    #region Inspector
    [SerializeField] [HideInInspector]
    private string _cachedPath;
    
    public Transform target
    {
        get { return _target != null ? _target : transform; }
        set
        {
            if (_target != value)
            {
                _target = value;
                // Clearing the component in turn clears the member name through
                // targetPropertyName.
                targetComponent = null;
            }
        }
    }
    
    [SerializeField] private Transform _target;
    
    [SerializeField]
    private string _path;
    
    public string targetPropertyName
    {
        get { return _propertyName; }
        set
        {
            // Dropping the reflection cache makes the next change look the member up again.
            _propertyName = (value == null) ? string.Empty : value;
            _cachedProperty = null;
            _cachedField = null;
        }
    }

    [SerializeField] [HideInInspector]
    private string _propertyName;
    
    public MemberTypes targetPropertyType
    {
        get { return _propertyType; }
        set
        {
            _propertyType = value;
            _cachedProperty = null;
            _cachedField = null;
        }
    }

    [SerializeField] [HideInInspector]
    private MemberTypes _propertyType;

    private PropertyInfo _cachedProperty;
    private FieldInfo _cachedField;

    public Component targetComponent
    {
        get
        { return _component; }
        set
        {
            if (_component != value)
            {
                _component = value;
                targetPropertyName = null;
            }
        }
    }
    [SerializeField] [HideInInspector]
    private Component _component;
    #endregion

    public T currentValue
    {
        get { return m_currentValue; }
    }
    private T m_currentValue;

    public override string path
    {
        get
        {
            return _cachedPath;
        }
        
        set
        {
            // Acts only in play mode, so editor assignments neither store the path nor subscribe.
            // The listener moves from the old resolved path to the new one, and AddListener then
            // calls OnValueChanged with the value already stored.
            if (UnityEngine.Application.isPlaying)
            {
                if (path != null && path != string.Empty)
                {
                    TUUIDataStore.instance.RemoveListener<T>(path, OnValueChanged);
                }
                
                _path = value;
                CachePath(_path);
                
                if (path != null && path != string.Empty)
                {
                    TUUIDataStore.instance.AddListener<T>(path, OnValueChanged);
                }
            }
        }
    }
    
    protected void CachePath(string inPath)
    {
        _cachedPath = inPath;
        
        if (_cachedPath != null)
        {
            // Example: "ui.<ObjectName>.hp" on a GameObject named "Slot1" becomes "ui.Slot1.hp".
            _cachedPath = _cachedPath.Replace("<ObjectName>", gameObject.name);
        }
    }

    protected virtual void OnValueChanged(T oldValue, T newValue)
    {
        m_currentValue = newValue;

        if (!string.IsNullOrEmpty(_propertyName))
        {
            // Lookup uses the runtime type of the chosen object and finds public members only. A
            // name not found stays uncached and is searched again on every change.
            UnityEngine.Object prop = (_component != null) ? (UnityEngine.Object)_component : (UnityEngine.Object)gameObject;
            if (prop != null)
            {
                // Member types other than Property or Field update only currentValue.
                if (_propertyType == MemberTypes.Property)
                {
                    if (_cachedProperty == null)
                    {
                        _cachedProperty = prop.GetType().GetProperty(_propertyName);
                    }
                    
                    if (_cachedProperty != null)
                    {
                        _cachedProperty.SetValue(prop, newValue, null);
                    }
                }
                else if (_propertyType == MemberTypes.Field)
                {
                    if (_cachedField == null)
                    {
                        _cachedField = prop.GetType().GetField(_propertyName);
                    }
                    
                    if (_cachedField != null)
                    {
                        _cachedField.SetValue(prop, newValue);
                    }
                }
            }
        }
    }
    
    private void Start()
    {
        path = _path;
    }
    
    private void OnDestroy()
    {
        path = null;
    }
}
