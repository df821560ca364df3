/*
 * Makes this object trail its parent. Each LateUpdate moves it positionFollowSpeed × deltaTime of
 * the way from its last world position to where its starting local offset now lies; speed 5 at
 * 0.02 s closes 10% of the gap. OnDisable snaps it back.
 */
using UnityEngine;

public class VFX_WorldPositionFollow : MonoBehaviour {
	Vector3 startingLocalPosition;
	Vector3 lastWorldPosition;

	public float positionFollowSpeed = 1;

	void OnEnable() {
		startingLocalPosition = transform.localPosition;
		lastWorldPosition = transform.position;
	}

	void OnDisable() {
		transform.localPosition = startingLocalPosition;
	}

	// Update is called once per frame
	void LateUpdate () {
		Vector3 newWorldPos = transform.parent.TransformPoint(startingLocalPosition);
		transform.position = Vector3.Lerp(lastWorldPosition, newWorldPos, positionFollowSpeed * Time.deltaTime);
		lastWorldPosition = transform.position;
	}
}
