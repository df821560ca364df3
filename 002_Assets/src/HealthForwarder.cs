/*
 * Subclasses Forwarder without adding members, so it carries only source and destination.
 */
using UnityEngine;

public class HealthForwarder : Forwarder
{
}
