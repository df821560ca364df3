/*
 * Concrete Color binding, since Unity cannot attach an open generic component.
 */
using UnityEngine;

public class TUUIDataStoreValueColor : TUUIDataStoreValue<Color> {}
