/*
 * Builds, sizes and folds one friends-list section. Start asks an ancestor to fill the grid
 * through PopulateTable and then applies the folded state. Folding flips the flag, sets plus and
 * minus visibility flags in the property store under keys built from the GameObject name, and
 * hides or shows the grid. It then recomputes the background height and asks ancestors to
 * reposition their tables.
 */
using UnityEngine;

 public class UIFriendsListSection : MonoBehaviour
 {
 	public UISprite sectionBG;
 	public UITable sectionTitleLayout;
 	public UILabel sectionTitleLabel;
 	public UILabel sectionNumberLabel;
 	public TUUIGrid grid;
	public Transform rowPrefab;
 	public UIButton foldButton;
	
	public bool folded = false;
	
	private const string PROPERTY_PREFIX = "SocialRightItem.FriendListContent.";
	
 	// Use this for initialization
	void Start () 
 	{
		if(rowPrefab != null)
		{
			grid.itemPrefab = rowPrefab;
		}
		
		// The section passes itself so the receiver can fill its grid; if no ancestor handles the
		// message, Unity raises no error.
		SendMessageUpwards("PopulateTable",this,SendMessageOptions.DontRequireReceiver);
		
		if(folded)
			UpdateFoldedSection();
		else
			UpdateSectionHeight();
 	}
 	
 	// Update is called once per frame
 	void Update () 
 	{
 	
 	}
	
 	public void OnFoldButtonClicked()
 	{
 		folded = !folded;
 		UpdateFoldedSection();
 	}
 	
 	
 	public void UpdateFoldedSection()
 	{
		if(folded)
		{
			UIPropertyStore.instance.SetValue<bool>(PROPERTY_PREFIX+this.gameObject.name+".PlusActive",true);
			UIPropertyStore.instance.SetValue<bool>(PROPERTY_PREFIX+this.gameObject.name+".MinusActive",false);
		}
 		else
		{
			UIPropertyStore.instance.SetValue<bool>(PROPERTY_PREFIX+this.gameObject.name+".PlusActive",false);
			UIPropertyStore.instance.SetValue<bool>(PROPERTY_PREFIX+this.gameObject.name+".MinusActive",true);
		}
			
 		NGUITools.SetActive(grid.gameObject, !folded);
 		
 		UpdateSectionHeight();
 		SendMessageUpwards("RepositionTables");
 	}
 	
 	
 	public	void UpdateSectionHeight()
 	{
		float height = 0;
		
		if(!folded)
		{
			// Each active row adds one cell height, and one more cell is added for the title; 3
			// active rows with cellHeight 40 give 160.
			for(int i=0;i<grid.itemsCount;i++)
			{
				if(grid.transform.GetChild(i).gameObject.activeSelf)
					height += grid.cellHeight;
			}
		
			height = height + grid.cellHeight;
		}
		else
		{
			height = grid.cellHeight;
		}
		
 		sectionBG.height = Mathf.FloorToInt(height);
		
		// An empty section can't be folded, so its button is disabled and folded is reset to
		// false.
		if(grid.itemsCount == 0)
		{
			foldButton.isEnabled = false;
			folded = false;
		}
		else
		{
			foldButton.isEnabled = true;
		}
 	}
 }
