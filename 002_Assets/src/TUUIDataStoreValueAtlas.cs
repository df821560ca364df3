/*
 * Concrete UIAtlas binding, since Unity cannot attach an open generic component.
 */
using UnityEngine;

public class TUUIDataStoreValueAtlas : TUUIDataStoreValue<UIAtlas> {}
