/*
 * Opens the hangar UI when the local player uses a faction tag plate, and lets the plate be
 * powered down over the network. CanInteract refuses remote players, an already open hangar, a
 * powered-down plate and players in combat, and only then asks the base trigger. The Disable RPC
 * toggles the HUD proxy and highlight, hides the target box and starts PowerDownAnim on the mesh
 * of the plate's faction. PowerDownAnim fades the mesh's emissive colour to powerDownColour and
 * only then marks the plate powered down.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(ProxyHUDComponent))]
[RequireComponent(typeof(FactionComponent))]
public class TagPlateTrigger : ContextTrigger
{
	public GameObject	autobotMesh;
	public GameObject	decepticonMesh;

	public GameObject	autobotVFX;
	public GameObject	decepticonVFX;
	public Color 		powerDownColour;

	private bool		isPoweredDown;
	private float		timeTaken;
	private Color		meshEmissiveColor;
	private MeshRenderer[] allLodRenderers;
	private VFX_AnimationEventControl decepticonVFXCtrl;
	private VFX_AnimationEventControl autobotVFXCtrl;
	
	/// <summary>
	/// Fade length in seconds. timeTaken advances by deltaTime / powerDownTime each frame, so 2
	/// takes about two seconds to reach 1.
	/// </summary>
	private float powerDownTime = 2f;
	public TextID inCombatText;
	public GameObject targetBox;

	public override void Interact(GameObject playerGameObject){	
		// The gate is rechecked on use, so a refused player opens nothing; the hangar opens before
		// the base interaction runs.
		if (!CanInteract(playerGameObject)){
			return;
		}		

		IGameUI.OpenHangar();	

		base.Interact(playerGameObject);
	}

	public override bool CanInteract(GameObject playerGameObject, out LocalizedString displayText){
		// The hangar UI belongs to this client, so objects of other players are refused with no
		// text.
		if (!ReferenceExtensions.IsLocalPlayer(playerGameObject)){
			displayText = null;
			return false;
		}
		
		if (IGameUI.IsHangarOpen()){
			displayText = null;
			return false;
		}		
		
		if (isPoweredDown){
			displayText = null;
			return false;
		}
		
		InCombatComponent incombat = playerGameObject.GetComponent<InCombatComponent>();
		// The bool cast is Unity's existence check, so a player without the component counts as
		// not in combat.
		if ((bool)incombat && incombat.InCombat){
			displayText = LocalizedString.New(inCombatText);
			return false;
		}
		
		return base.CanInteract(playerGameObject, out displayText);
	}	
	
	[RPC]
	void Disable(bool disable){
		FactionComponent factionComponent = gameObject.GetComponent<FactionComponent>();
		ProxyHUDComponent proxyHUD = gameObject.GetComponent<ProxyHUDComponent>();
		if (proxyHUD != null){
			// Passing false re-enables the proxy and highlight, yet the target box is still hidden
			// and the power-down still starts.
			proxyHUD.enabled = !disable;
		}
		HighlightableObject highlightable = gameObject.GetComponent<HighlightableObject>();
		if (highlightable != null){
			highlightable.enabled = !disable;
		}
		if(targetBox != null){
			targetBox.SetActive(false);
		}		
		if (factionComponent != null){		
			if (factionComponent.faction == GameplayFactionId.AUTOBOT){				
				// Returning here skips the coroutine, so isPoweredDown is never set and the plate
				// stays usable.
				if (autobotVFX == null){
					return;
				}			
				autobotVFXCtrl = autobotVFX.GetComponentInChildren<VFX_AnimationEventControl>();
				if ((bool)autobotVFXCtrl){
					autobotVFXCtrl.DoContinue(false);
				}
				StartCoroutine("PowerDownAnim", autobotMesh);				
			}else if (factionComponent.faction == GameplayFactionId.DECEPTICON){
				if (decepticonVFX == null){
					return;
				}				
				decepticonVFXCtrl = decepticonVFX.GetComponentInChildren<VFX_AnimationEventControl>();
				if ((bool)decepticonVFXCtrl){
					decepticonVFXCtrl.DoContinue(false);
				}
				StartCoroutine("PowerDownAnim", decepticonMesh);
			}
		}
	}
	
	IEnumerator PowerDownAnim(GameObject mesh){
		allLodRenderers = mesh.GetComponentsInChildren<MeshRenderer>();
		if (allLodRenderers.Length > 0){		
			// The starting colour comes from the first renderer. Reading .material gives each
			// renderer its own material instance.
			meshEmissiveColor = allLodRenderers[0].material.GetColor("_EmissiveColor");
		}
		while (timeTaken < 1.0f){
			// Each step lerps from the already-lerped colour with a growing t, so the fade closes
			// in fast. For example, at t = 0.5 half of the remaining gap closes in that frame.
			meshEmissiveColor = Color.Lerp(meshEmissiveColor, powerDownColour, timeTaken);
			foreach (MeshRenderer meshRenderer  in allLodRenderers){
				meshRenderer.material.SetColor("_EmissiveColor", meshEmissiveColor);
			}
			timeTaken = timeTaken + (Time.deltaTime/powerDownTime);
			yield return null;
		}
		isPoweredDown = true;
	}

	private void OnDestroy(){
		// The renderer list exists only after a fade has started; a plate that was never powered
		// down skips this.
		if (allLodRenderers != null){			
			foreach (MeshRenderer renderer in allLodRenderers){			
				DestroyImmediate(renderer);
			}
		}
	}
}
