/*
 * Lazily created, scene-persistent singleton that hands out the blackboard category objects. When
 * Instance finds its cached field null, it destroys every MenuDataController component already in
 * the scene, then adds a fresh one on a new "MenuDataSingleton" object marked DontDestroyOnLoad.
 * Each category property creates its object and calls Init once, on first access.
 */
using UnityEngine;

public class MenuDataController : MonoBehaviour
{
	private static MenuDataController _instance;

	private Category_EquippedAugmentData _equippedAugmentData;

	private Category_ShopData _shopData;

	public static MenuDataController Instance
	{
		get
		{
			if (_instance == null)
			{
				Object[] array = Object.FindObjectsOfType(typeof(MenuDataController));
				if (array.Length != 0)
				{
					array.ForEach(delegate(Object a)
					{
						Object.Destroy(a);
					});
				}
				_instance = new GameObject("MenuDataSingleton").AddComponent<MenuDataController>();
				Object.DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}

	public Category_EquippedAugmentData EquippedAugmentData
	{
		get
		{
			if (_equippedAugmentData == null)
			{
				_equippedAugmentData = new Category_EquippedAugmentData();
				_equippedAugmentData.Init();
			}
			return _equippedAugmentData;
		}
	}

	public Category_ShopData ShopData
	{
		get
		{
			if (_shopData == null)
			{
				_shopData = new Category_ShopData();
				_shopData.Init();
			}
			return _shopData;
		}
	}
}
