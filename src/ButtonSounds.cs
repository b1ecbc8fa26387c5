/*
 * Plays UI sounds through UISoundEffects.Instance: a click sound from a listener added to the
 * Button one frame after Start, and optionally a hover sound on pointer entry through a found or
 * added EventTrigger. An empty click name falls back to "general_menu_1", an empty hover name to
 * "menu_rollover".
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
public class ButtonSounds: MonoBehaviour {
  [SerializeField]
  bool playOnClick = true;
  [SerializeField]
  string sound;
  [SerializeField][Space]
  string hoverSound;
  [SerializeField]
  bool playOnHover;
  Button btn;

  void Start() {
    if (playOnClick) {
      StartCoroutine(WaitForInit());
    }
    if (playOnHover) {
      var trigger = GetComponent<UnityEngine.EventSystems.EventTrigger>();
      if (!trigger) {
        trigger = gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
      }
      // AddEvent (Extensions) binds the private overload, which forwards hoverSound.
      trigger.AddEvent(UnityEngine.EventSystems.EventTriggerType.PointerEnter, PlayHoverSound);
    }
  }

  IEnumerator WaitForInit() {
    // btn is only assigned here, so when playOnClick is false it stays null and the interactable
    // check in PlayHoverSound never blocks.
    btn = GetComponent<Button>();
    if (!btn) {
      yield break;
    }
    yield return null;
    if (string.IsNullOrEmpty(sound))
    {
      sound = "general_menu_1";
    }
    // The lambda reads the sound field at each click, so later changes to it take effect.
    btn.onClick.AddListener(() => PlaySound(sound));
  }
  public void PlaySound(string clip = "") {
    if (string.IsNullOrEmpty(clip)) {
      if (string.IsNullOrEmpty(sound)) {
        clip = "general_menu_1";

      } else {
        clip = sound;
      }
    }
    if (!string.IsNullOrEmpty(clip)) {

      UISoundEffects.Instance.PlayOneShot(clip, true);
    }
  }
  public void PlayHoverSound(string clip = "") {
    if (string.IsNullOrEmpty(clip)) {
      clip = "menu_rollover";
    }
    if (btn && !btn.interactable) {
      return;
    }
    UISoundEffects.Instance.PlayOneShot(clip, false);
  }
  void PlayHoverSound(UnityEngine.EventSystems.BaseEventData data) {
    PlayHoverSound(hoverSound);
  }
}
