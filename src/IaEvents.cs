/*
 * Spawns a hitbox prefab at this object's position and rotation and parents it here; the full-hit
 * version also buzzes the main camera and spawns a sound echo.
 */
using UnityEngine;

using UnityEngine.SceneManagement;


public class IaEvents : MonoBehaviour {
	private void CreateHitZone(GameObject hitzone){
		GameObject instHitBox=Instantiate (hitzone, transform.position, transform.rotation);

		instHitBox.transform.parent = transform;

		MasterManager.mainCameraControl.SetBuzz (transform.position, 12, 0.1f, 0.5f, 0.5f);

		// The offset uses world forward, not this object's facing, so the echo lands three units
		// along world Z wherever the object turns.
		GameObject echoInstance = Utils.Instantiate (Resources.Load ("Prefabs/Utils/SoundEcho"), transform.position + 3 * Vector3.forward, Quaternion.identity);
		echoInstance.GetComponent<SoundEcho> ().radius = 5f;
		echoInstance.GetComponent<SoundEcho> ().unscaledTime = true;
	}

	private void CreatePreHitZone(GameObject hitzone){
		GameObject instHitBox=Instantiate (hitzone, transform.position, transform.rotation);

		instHitBox.transform.parent = transform;
	}




}
