/*
 * Holds a source and a destination component reference, with no behaviour.
 */
using UnityEngine;

public class Forwarder
{
    public Component source;
    public Component destination;
}
