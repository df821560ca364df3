/*
 * Watches a typed store path and writes a bool to another path saying whether the watched value
 * equals m_TargetValue. m_ValueOnMatch chooses whether a match writes true or false. It is
 * subscribed only while enabled, and each source change recomputes the output.
 */
using UnityEngine;
using System;
using Logging;

public abstract class TUUIDataStoreLogic<T> : MonoBehaviour
{
    //True in Inspector -> sets output to true whent source == target val
    //False in Inspector -> sets output to true whent source != target val
    [SerializeField]
    private string m_SourceDataPath;
    [SerializeField]
    private string m_OutputDataPath;
    [SerializeField]
    private T m_TargetValue;
    [SerializeField]
    private bool m_ValueOnMatch = true;
    
    private void OnEnable()
    {
        TUUIDataStore.instance.AddListener<T>(m_SourceDataPath, new TUUIDataStore.TUUIDataStoreField<T>.OnValueChanged<T>(OnValueChanged));
        SetOutputValue(TUUIDataStore.instance.GetValue<T>(m_SourceDataPath));
    }
    
    private void OnDisable()
    {
        TUUIDataStore.instance.RemoveListener<T>(m_SourceDataPath, new TUUIDataStore.TUUIDataStoreField<T>.OnValueChanged<T>(OnValueChanged));
    }
    
    private bool IsMatch(T input)
    {
        return m_TargetValue.Equals(input);
    }
    
    private void OnValueChanged(T oldValue, T newValue)
    {
        SetOutputValue(newValue);
    }

    private void SetOutputValue(T value)
    {
        // Example: target 3, m_ValueOnMatch false, source 3. IsMatch is true, and true == false
        // gives false, so false is written.
        TUUIDataStore.instance.SetValue<bool>(m_OutputDataPath, IsMatch(value) == m_ValueOnMatch);
    }
}
