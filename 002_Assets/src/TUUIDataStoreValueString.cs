/*
 * Concrete string binding, since Unity cannot attach an open generic component.
 */
using UnityEngine;

public class TUUIDataStoreValueString : TUUIDataStoreValue<string> {}
