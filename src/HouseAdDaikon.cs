/*
 * Fetches a house banner ad and fades it onto a web sprite. Start finds the sprite and the
 * Account's house-ad code, then loadbanner requests the ad and splits the reply on "-vg-" into a
 * click link and an image URL. It downloads the image and hands it to setTexture. Click does
 * nothing until bannerurl is set; LoadSite then asks that link for a target and opens it only if
 * IsWebLink accepts it.
 */
using UnityEngine;
using System.Collections;

public class HouseAdDaikon : MonoBehaviour {

	public dfWebSprite thisSprite;

	string bannerurl = "";
	Texture2D bannerimg;
	string id;

	void Start () {

		if(thisSprite == null) {
			thisSprite = GetComponent<dfWebSprite>();
		}

		id = (FindObjectOfType(typeof(Account)) as Account).publicationCodes.houseAd;
		
		StartCoroutine(loadbanner());
	}
	
	
	IEnumerator loadbanner() {
		
		WWW www = new WWW("http://ads.example/md.request.php?s="+id+"&o=YOUR_PUBLISHER_ID&rt=android_app&u=Mozilla&o2=null&t=0&connection_type=null&listads=&c.mraid=1&sdk=banner&u_wv=MozillaAndroid");
		yield return www;
		
		string[]arr = www.text.Split(new string[]{"-vg-"},System.StringSplitOptions.None);
		
		bannerurl = arr[1];
		
		www = new WWW(arr[2]);
		
		bannerimg = new Texture2D(300,250,TextureFormat.RGB24,false);
		
		yield return www;
		
		
		www.LoadImageIntoTexture(bannerimg);

		StartCoroutine(setTexture());

		yield return null;
	}

	IEnumerator setTexture() {

		thisSprite.Opacity = 0;
		thisSprite.Texture = bannerimg;

		// The step is fixed from the first frame's delta: at 60 fps (0.0167 s) it adds about 0.056
		// a frame, so the fade takes roughly 0.3 s.
		float speed = Time.deltaTime / .3f;

		while(thisSprite.Opacity <= .99f) {
			thisSprite.Opacity += speed;
			yield return new WaitForEndOfFrame();
		}
		
		thisSprite.Opacity = 1;
		yield return null;
	}
	
	public void Click() {
		
		if(bannerurl.Length > 0) {
			StartCoroutine(LoadSite());
		}
	}
	
	
	IEnumerator LoadSite() {
		
		WWW www = new WWW(bannerurl+"&givelink=1");
		yield return www;
		
		if(IsWebLink(www.text)) {
			Application.OpenURL(www.text.Trim());
		}
	}

	private static bool IsWebLink(string link) {
		System.Uri uri;
		// Trimmed as LoadSite trims the link it opens, so a trailing newline in the reply passes the check.
		if(string.IsNullOrEmpty(link) || !System.Uri.TryCreate(link.Trim(), System.UriKind.Absolute, out uri)) {
			return false;
		}
		return uri.Scheme == System.Uri.UriSchemeHttp || uri.Scheme == System.Uri.UriSchemeHttps;
	}



}
