/*
 * Concrete int version, since Unity cannot attach an open generic component.
 */
using UnityEngine;
using Logging;

public class TUUIDataStoreLogic_Int : TUUIDataStoreLogic<int>{}
