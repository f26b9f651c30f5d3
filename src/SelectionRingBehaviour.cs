using UnityEngine;

/// <summary>A selection ring for a selected unit/town</summary>
public class SelectionRingBehaviour : MonoBehaviour {
	/// <summary>Number of FixedUpdate() calls that need to happen before sprite is switched. We want the ring be animated at a slower pace than the physics engine.</summary>
	private const int updatesBeforeSwitch = 50;
	/// <summary>
	/// The first sprite change happens after 50 fixed steps, which is one second at Unity's default
	/// 0.02 s step.
	/// </summary>
	private int nextFrame = 0;
	private int updateCount = 0;
	private Sprite[] ringSprites;
	
	private void Start() {
		// Get all ring sprites from the asset manager.
		ringSprites = AssetManager.instance.ringSprites;
	}
	
	private void FixedUpdate() {
		updateCount++;
		if(updateCount >= updatesBeforeSwitch) {
			// This breaks if ringSprites is empty.
			GetComponent<SpriteRenderer>().sprite = ringSprites[nextFrame];
			nextFrame++;
			if(nextFrame > ringSprites.Length-1) {
				nextFrame = 0;
			}
			updateCount = 0;
		}
	}
}
