using System;
using System.Collections;
using System.Collections.Generic;
using TFUMod;
using UnityEngine;

public static class ProxyEnvironment
{
    static bool? _proxySetCache = null;
    /// <summary>
    /// Variable names are compared in lower case, so HTTP_PROXY and http_proxy both match. Any
    /// failure to read the environment counts as no proxy.
    /// </summary>
    static bool HasProxyEnvVar (EnvironmentVariableTarget target)
    {
        try
        {
            IDictionary environmentVariables = Environment.GetEnvironmentVariables(target);
            foreach (string variableName in environmentVariables.Keys)
            {
                string lowVariableName = variableName.ToLower();
                if (lowVariableName == "http_proxy" || lowVariableName == "https_proxy") { return true; }
            }
            return false;
        }
        catch (Exception) { return false; }
    }

    /// <summary>
    /// True when an http(s)_proxy variable is set for this process, the user or the machine. The
    /// answer is worked out once and kept until ClearUnityProxy.
    /// </summary>
    public static bool IsUnityProxySet ()
    {
        if (!_proxySetCache.HasValue)
        {
            _proxySetCache = HasProxyEnvVar(EnvironmentVariableTarget.Process) || HasProxyEnvVar(EnvironmentVariableTarget.User) || HasProxyEnvVar(EnvironmentVariableTarget.Machine);
        }
        return _proxySetCache.Value;
    }

    /// <summary>
    /// Removes the http(s)_proxy variables of this process and of the user (-removeproxy).
    /// </summary>
    public static void ClearUnityProxy ()
    {
        foreach (EnvironmentVariableTarget target in new[] { EnvironmentVariableTarget.Process, EnvironmentVariableTarget.User })
        {
            try
            {
                foreach (string variableName in new ArrayList(Environment.GetEnvironmentVariables(target).Keys))
                {
                    string lowVariableName = variableName.ToLower();
                    if (lowVariableName == "http_proxy" || lowVariableName == "https_proxy") { Environment.SetEnvironmentVariable(variableName, null, target); }
                }
            }
            catch (Exception) { }
        }
        _proxySetCache = null;
    }
}
