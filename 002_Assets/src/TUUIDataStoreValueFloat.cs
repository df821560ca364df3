/*
 * Concrete float binding, since Unity cannot attach an open generic component.
 */
using UnityEngine;

public class TUUIDataStoreValueFloat : TUUIDataStoreValue<float> {}
