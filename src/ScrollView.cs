using UnityEngine;

/// <summary>
/// Pages laid side by side under content, pageWidth apart; SetPage slides content to show one.
/// </summary>
public class ScrollView : MonoBehaviour {

  public Transform content;
  public float pageWidth = 640;

  public void SetPage(int page) {
    var p = content.localPosition;
    p.x = -page * pageWidth;
    content.localPosition = p;
  }
}
