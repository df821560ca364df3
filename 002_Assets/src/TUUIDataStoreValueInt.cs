/*
 * Concrete int binding, since Unity cannot attach an open generic component.
 */
using UnityEngine;

public class TUUIDataStoreValueInt : TUUIDataStoreValue<int> {}
