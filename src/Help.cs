/*
 * Slides a help panel in over the main screen and back out by tweening the pixel offsets of tk2d
 * camera anchors. Start splits the main camera's anchors into a help group (direct children of
 * this object) and a normal group (all others). The start and close buttons run coAnimate with
 * opposite offsets, and the movie button loads the movie scene. The static inMovie flag survives
 * that scene change, so when this scene loads again Start shows help at once instead of the normal
 * screen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Help : MonoBehaviour {

  public Button start;
  public Button close;

  tk2dCameraAnchor[] normalAnchors;
  tk2dCameraAnchor[] helpAnchors;
  Coroutine[] coroutines;
  /// <summary>
  /// Distance both groups travel: the screen extents height plus 10 pixels, so a hidden group sits
  /// fully off screen. For example, a height of 768 gives 778.
  /// </summary>
  float _height;
  public Button movieButton;

  /// <summary>
  /// Static so it outlives the scene load started by the movie button. Start reads it and clears it
  /// when this scene comes back.
  /// </summary>
  public static bool inMovie = false;

  IEnumerator coAnimateAnchor(float time, tk2dCameraAnchor anchor, Vector2 start, Vector2 end) {
    return Globals.coTweenLerp(time, start, end, t => anchor.AnchorOffsetPixels = t, Globals.easeInOutCubic);
  }

  /// <summary>
  /// The groups to show are activated first so they are visible while they tween in. Both tweens
  /// run in parallel for 1 second. A positive offset moves help up from below while normal rises
  /// off the top; a negative offset reverses this.
  /// </summary>
  IEnumerator coAnimate(tk2dCameraAnchor[] anchorsToShow, tk2dCameraAnchor[] anchorsToHide, float offset) {
    foreach (var anchor in anchorsToShow) {
      anchor.gameObject.SetActive(true);
    }
    float time = 1;
    Coroutine co1 = StartCoroutine(Globals.coTweenLerp(time, new Vector2(0, -offset), new Vector2(0, 0), 
      t => Array.ForEach(anchorsToShow, u => u.AnchorOffsetPixels = t), Globals.easeInOutCubic));
    Coroutine co2 = StartCoroutine(Globals.coTweenLerp(time, new Vector2(0, 0), new Vector2(0, offset), 
      t => Array.ForEach(anchorsToHide, u => u.AnchorOffsetPixels = t), Globals.easeInOutCubic));
    // Both coroutines began together, so waiting on each in turn ends when the longer one
    // finishes. Only then are the hidden anchors deactivated and the scroll view reset to page 0.
    yield return co1;
    yield return co2;
    var sv = GetComponentInChildren<ScrollView>();
    sv.SetPage(0);
    foreach (var anchor in anchorsToHide) {
      anchor.gameObject.SetActive(false);
    }
  }

  void OnStart(Button button) {
    StartCoroutine(coAnimate(helpAnchors, normalAnchors, _height));
  }

  void OnClose(Button button) {
    StartCoroutine(coAnimate(normalAnchors, helpAnchors, -_height));
  }

  void Start () {
    start.MouseUpEvent += OnStart;
    close.MouseUpEvent += OnClose;

    _height = Camera.main.GetComponent<tk2dCamera>().ScreenExtents.height + 10;
    var anchors = (tk2dCameraAnchor[])FindObjectsOfType(typeof(tk2dCameraAnchor));
    var na = new List<tk2dCameraAnchor>(anchors.Length);
    var ha = new List<tk2dCameraAnchor>(anchors.Length);
    foreach (var anchor in anchors) {
      if (anchor.AnchorCamera == Camera.main) {
        // Only anchors whose direct parent is this object count as help. Anchors nested deeper
        // under it land in the normal group.
        if (anchor.transform.parent == transform) {
          ha.Add(anchor);
        } else {
          na.Add(anchor);
        }
      }
    }
    normalAnchors = na.ToArray();
    helpAnchors = ha.ToArray();

    movieButton.MouseUpEvent += (Button button) => {
      inMovie = true;
      LoadRoot.instance.LoadScene("movieScene", true);
    };

  	var sv = GetComponentInChildren<ScrollView>();
    if (!inMovie) {
      foreach (var anchor in helpAnchors) {
        // The initial hidden offset uses the camera's pixel height, not _height.
        anchor.AnchorOffsetPixels = new Vector2(0, -Camera.main.pixelHeight);
        anchor.gameObject.SetActive(false);
      }
      sv.SetPage(0);
    } else {
      inMovie = false;
      foreach (var anchor in normalAnchors) {
        anchor.AnchorOffsetPixels = new Vector2(0, Camera.main.pixelHeight);
        anchor.gameObject.SetActive(false);
      }
      foreach (var anchor in helpAnchors) {
        anchor.AnchorOffsetPixels = new Vector2(0, 0);
        anchor.gameObject.SetActive(true);
      }
      // Returning from the movie reopens help already on screen at page 6.
      sv.SetPage(6);
    }
  }
	
	void Update () {
	
	}
}
