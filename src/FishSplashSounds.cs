/*
 * Plays a random splash clip once a caught fish rises to this object's height. The clip set is
 * chosen from the fish weight by two thresholds.
 */
using UnityEngine;
using System.Collections;

public class FishSplashSounds : MonoBehaviour {

    [SerializeField] private float smallFishCap;
    [SerializeField] private float mediumFishCap;

    [SerializeField] private AudioClip[] smallFish;
    [SerializeField] private AudioClip[] mediumFish;
    [SerializeField] private AudioClip[] bigFish;
    [SerializeField] private AudioSource source;

    /// <summary>
    /// Always draws from the medium clip set, whatever the weight.
    /// </summary>
    public void PlayOneShot() {

        source.PlayOneShot(mediumFish[UnityEngine.Random.Range(0, mediumFish.Length)]);

    }

    public void GotFish(GameObject fish, float fishWeight) {
        StartCoroutine(WaitForFishBeingPulled(fish, fishWeight));
    }

    private IEnumerator WaitForFishBeingPulled(GameObject fish, float fishWeight) {
        
        // Waits one frame at a time until the fish's y reaches this object's y.
        while(fish.transform.position.y < transform.position.y ) {
            yield return null;
        }

        // With caps 1 and 3, a weight of 2 plays a medium clip and 5 plays a big one. An empty
        // medium set sends every weight to the small set, and an empty big set sends heavy fish to
        // the medium set.
        if(fishWeight <= smallFishCap || mediumFish.Length == 0) {
            source.PlayOneShot(smallFish[UnityEngine.Random.Range(0, smallFish.Length)]);
        }
        else if(fishWeight <= mediumFishCap || bigFish.Length == 0) {
            source.PlayOneShot(mediumFish[UnityEngine.Random.Range(0, mediumFish.Length)]);
        }
        else {
            source.PlayOneShot(bigFish[UnityEngine.Random.Range(0, bigFish.Length)]);
        }
    }
}
