/*
 * Covers scene changes with a black load plane whose alpha is faded. LoadScene fades the plane in,
 * marks this root DontDestroyOnLoad and loads the level. In the new scene, that scene's LoadRoot
 * finds the carried-over root through the static instance_, fades it out and destroys it, then
 * tells its own listener OnLoadFinished. FadeIn and FadeOut run by name, so each cancels the
 * other, and both resume from the plane's current alpha.
 */
using UnityEngine;
using System;
using System.Collections;

public class LoadRoot : MonoBehaviour {

  public MeshRenderer loadPlane;
  public tk2dSprite loadSprite;
  public string[] tipScreens;
  public Vector3 tipPosition;
  public GameObject listener;

  static LoadRoot instance_;

  void Awake() {
    // The camera stays off except while a fade is running.
    camera.enabled = false;
    loadPlane.gameObject.SetActive(true);
  }

  void Start () {
    // instance_ still refers to the previous scene's root only when one was carried over.
    // Otherwise this is the first scene, and the listener is notified immediately.
    if (instance_ != null) {
      print ("coHideLoadPlane");
      StartCoroutine(coHideLoadPlane(instance_));
    } else if (listener != null) {
      listener.SendMessage("OnLoadFinished");
    }
    instance_ = this;
    var mat = loadPlane.renderer.material;
    mat.color = new Color(0, 0, 0, 0);
  }

  IEnumerator coHideLoadPlane(LoadRoot other) {
    // hold up in the loading screen for a bit if load was very fast
    double displayDuration = 5;
    // The load took loadTime seconds since startLoadTime, so while the loading sprite is active the
    // screen stays up 5 seconds less that.
    double loadTime = (DateTime.UtcNow - Globals.startLoadTime).TotalSeconds;
    // For example, a load of 2 seconds waits 3 more. The wait is skipped if the old loading sprite
    // is missing or inactive.
    if (loadTime < displayDuration && other.loadSprite != null && other.loadSprite.gameObject.activeInHierarchy) {
      yield return new WaitForSeconds((float)(displayDuration - loadTime));
    }
    yield return 0;

    float duration = 0.3f;
    float elapsed = 0;
    var trans = other.loadPlane.transform.parent;
    var mat = other.loadPlane.renderer.material;
    var planeColor = mat.color;
    var spriteColor = Color.white;
    while (elapsed < duration) {
      elapsed += Time.deltaTime;
      if (elapsed > duration) {
        elapsed = duration;
      }
      // Alpha is eased from 1 to 0 over 0.3 seconds. Clamping elapsed makes the last frame reach
      // exactly 0.
      float alpha = Globals.easeInCubic(1, 0, elapsed / duration);
      planeColor.a = alpha;
      spriteColor.a = alpha;
      mat.color = planeColor;
      if (other.loadSprite != null && other.loadSprite.gameObject.activeInHierarchy) {
        // Every tk2dSprite under the plane's parent is faded, not only loadSprite.
        foreach (Transform child in trans) {
          tk2dSprite sprite = child.GetComponent<tk2dSprite>();
          if (sprite != null) {
            sprite.color = spriteColor;
          }
        }
      }
      yield return 0;
    }
    Destroy(other.gameObject);
    yield return new WaitForSeconds(0.5f);
    // This is the new scene's listener, notified 0.5 seconds after the old root is destroyed.
    if (listener != null) {
      listener.SendMessage("OnLoadFinished");
    }
  }

  public static LoadRoot instance {
    get {
      return instance_;
    }
  }

  public void LoadScene(string name, bool fast) {
    StartCoroutine(coLoadFastScene(name));
  }

  IEnumerator coLoadFastScene(string name) {
    camera.enabled = true;
    print ("coLoadScene");
    loadPlane.gameObject.SetActive(true);
    var mat = loadPlane.renderer.material;
    float duration = 0.5f;
    // Resumes from the current alpha. For example, alpha 0.4 gives elapsed 0.2, leaving 0.3
    // seconds to reach full black.
    float elapsed = mat.color.a * duration;
    float maxAlpha = 1;
    while (elapsed < duration) {
      elapsed += Time.deltaTime;
      if (elapsed > duration) {
        elapsed = duration;
      }
      mat.color = new Color(0, 0, 0, maxAlpha * (elapsed / duration));
      yield return 0;
    }
    yield return 0;
    yield return 0;
    // The load time is recorded here for coHideLoadPlane. DontDestroyOnLoad keeps this root alive
    // so the next scene finds it as instance_.
    Globals.startLoadTime = DateTime.UtcNow;
    DontDestroyOnLoad(gameObject);
    Application.LoadLevel(name);
  }

  public Coroutine FadeIn(float time) {
    print ("fadein");
    StopCoroutine("coFadeIn");
    StopCoroutine("coFadeOut");
    // String-based StartCoroutine is needed for the StopCoroutine calls by name to cancel it.
    return StartCoroutine("coFadeIn", time);
  }

  public Coroutine FadeOut(float time) {
    print ("fadeout");
    StopCoroutine("coFadeIn");
    StopCoroutine("coFadeOut");
    return StartCoroutine("coFadeOut", time);
  }

  IEnumerator coFadeIn(float duration) {
    camera.enabled = true;
    var planeMat = loadPlane.renderer.material;
    // Fading in clears the plane from black to transparent. An alpha of 0.25 with duration 1 gives
    // elapsed 0.75. The camera is switched off only when alpha reaches 0.
    float elapsed = (1-planeMat.color.a) * duration;
    while (elapsed < duration) {
      elapsed += Time.deltaTime;
      if (elapsed > duration) {
        elapsed = duration;
      }
      planeMat.color = new Color(0, 0, 0, 1 - elapsed / duration);
      yield return 0;
    }
    camera.enabled = false;
  }

  IEnumerator coFadeOut(float duration) {
    camera.enabled = true;
    var planeMat = loadPlane.renderer.material;
    float elapsed = planeMat.color.a * duration;
    while (elapsed < duration) {
      elapsed += Time.deltaTime;
      if (elapsed > duration) {
        elapsed = duration;
      }
      planeMat.color = new Color(0, 0, 0, elapsed / duration);
      yield return 0;
    }
  }

}
