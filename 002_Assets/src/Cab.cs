using System;
using System.Collections;
using System.Collections.Generic;
using TFUMod;
using UnityEngine;

public static class Cab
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
}
