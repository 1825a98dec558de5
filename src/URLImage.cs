/*
 * Downloads an image with WWW and shows it on the attached Image as a sprite covering the whole
 * texture.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (Image))]
public class URLImage : MonoBehaviour {
	private Image _image;
	// Use this for initialization
	void Start () {
		_image = GetComponent<Image>();
	}

	public void SetWWW(WWW www) {
		StartCoroutine(load(www));
	}

	public void SetImageURL(string url) {
		var www = new WWW(url);
		StartCoroutine(load(www));
	}

	IEnumerator load(WWW www) {
		yield return www;
		// Pivot (0,0) is the bottom-left corner. With overlapping loads, the last to finish wins.
		_image.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0,0));
	}
}
