/*
 * Concrete Texture binding, since Unity cannot attach an open generic component.
 */
using UnityEngine;

public class TUUIDataStoreValueTexture : TUUIDataStoreValue<Texture> {}
