using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TensServerObjects;

public class OtherGameCell : MonoBehaviour
{
	[SerializeField]
	Image m_image;
	[SerializeField]
	string m_clickURL;

	void Start()
	{
	
	}

	/// <summary>
	/// The click target is set before the image check, so the cell can be pressed even with no
	/// image.
	/// </summary>
	public void Configure(TensGameSettings.OtherGameInfo info)
	{
		m_clickURL = info.androidStorePageURL;

		if (string.IsNullOrEmpty(info.imageURL))
		{
			return;
		}

		StartCoroutine(ImageFromURLCoroutine(info.imageURL));

	}

	private IEnumerator ImageFromURLCoroutine(string url)
	{
		WWW www = new WWW(url);
		yield return www;
		// Builds a sprite over the whole downloaded texture with a centred pivot; a failed
		// download leaves the image as it is.
		if (string.IsNullOrEmpty(www.error))
		{
			m_image.sprite = Sprite.Create(www.texture, new Rect(0f, 0f, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
		}
	}

	public void OnPressed()
	{
		Application.OpenURL(m_clickURL);
	}
}
