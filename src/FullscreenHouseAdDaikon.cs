/*
 * Shows a full-screen house ad fetched from a web service, at most once per server-set timeout and
 * never on the first launch. Start compares the stored timeout with the current Unix time, then
 * either runs loadbanner or marks the first launch and runs installcheck. loadbanner steps through
 * banners by index, skipping any whose package is already installed, then downloads the image,
 * fades it in, pauses game time and reports the impression. Closing restores the time scale and
 * destroys the object; a click first reports itself and opens the banner's link.
 */
using UnityEngine;
using System.Collections;
using System.Xml;

public class FullscreenHouseAdDaikon : MonoBehaviour
{
    public dfWebSprite thisSprite;

    string bannerurl;
    Texture2D bannerimg;
	string blink;
	string spotid;
	string adid;

    string id;
    string bundleid;
    void Start()
	{		

        Account gameRef = FindObjectOfType(typeof(Account)) as Account;
        id = gameRef.publicationCodes.fullscreenHouseAd;
        bundleid = gameRef.publicationCodes.PackageName;

        System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        int cur_time = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds; 

        // PlayerPrefs returns 0 for a missing key, so on a first launch the flag test fails and
        // the else branch stores the flag.
        if (PlayerPrefs.GetInt("vginstsecondtime") == 1 && cur_time > PlayerPrefs.GetInt("vginstshowtimeout"))
		{
			StartCoroutine(loadbanner());
		}
		else
		{
            PlayerPrefs.SetInt("vginstsecondtime", 1);

            StartCoroutine(installcheck());
		}
	}

    /// <summary>
    /// Android only: asks the PackageManager for the package's launch intent. A null intent, or an
    /// exception while asking, counts as not installed.
    /// </summary>
    bool isAppInstalled(string bundleID) {
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");

        Debug.Log(" ********LaunchOtherApp " + bundleID);



        AndroidJavaObject launchIntent = null;
        try {
            launchIntent = packageManager.Call<AndroidJavaObject> ("getLaunchIntentForPackage",bundleID);

        }
        catch(System.Exception e) {
            Debug.Log( "exception"+e.Message );
        }


        if (launchIntent == null)
            return false;

        return true;

    }

	public IEnumerator loadbanner(int start = 0)
	{


        WWW www = new WWW("http://houseads.example/loadbanner.php?load=" + start + "&spotid=" + id + "&bid=" + bundleid + "&deviceid=" + SystemInfo.deviceUniqueIdentifier);
        yield return www;

        XmlDocument doc = new XmlDocument();
        // A null XmlResolver keeps the parser from fetching external resources named in the
        // response.
        doc.XmlResolver = null;
        doc.LoadXml(www.text);

        XmlNodeList bannerinfo = doc.SelectNodes("banner");

        // The literal zero in the packed node means no banner is left, so the object reports and
        // closes.
        if(bannerinfo[0].SelectSingleNode("packed").InnerText == "zero")
        {
            Debug.Log("kut");
            StartCoroutine(installcheck());
        }
        else if(!isAppInstalled(bannerinfo[0].SelectSingleNode("packed").InnerText))
        {
            
            WWW wwwimg = new WWW(bannerinfo[0].SelectSingleNode("image").InnerText);
            bannerimg = new Texture2D(960, 640, TextureFormat.RGB24, false);
           
            yield return wwwimg;
            
            wwwimg.LoadImageIntoTexture(bannerimg);

			spotid = bannerinfo[0].SelectSingleNode("spotid").InnerText;
			adid = bannerinfo[0].SelectSingleNode("adid").InnerText;
			blink = bannerinfo[0].SelectSingleNode("link").InnerText;

			System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            int cur_time = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;

            // The next show time is now plus showtimeout minutes; a value of 30 gives now + 1800
            // seconds.
            PlayerPrefs.SetInt("vginstshowtimeout", cur_time + (int.Parse(bannerinfo[0].SelectSingleNode("showtimeout").InnerText ) * 60));

            // The fade reads its step from Time.deltaTime as it starts, so time is paused after it.
            StartCoroutine(OpenAd());
            Time.timeScale = 0f;
            StartCoroutine(impressionok());
		}
        else
        {
            // The package is already on the device, so after one second the next banner index is
            // requested.
            yield return new WaitForSeconds( 1.0f );
			StartCoroutine(loadbanner(start+1));
        }
	}
	
	IEnumerator OpenAd()
    {
        thisSprite.IsVisible = true;
        thisSprite.Opacity = 0.0f;
        thisSprite.Texture = bannerimg;

        float speed = Time.deltaTime / 0.3f; 

        while(thisSprite.Opacity <= 0.99f)
        {
            thisSprite.Opacity += speed;
            yield return new WaitForEndOfFrame(); 
        }
        thisSprite.Opacity = 1f;
	
		yield return null;
    }

	/// <summary>
	/// The time scale must be back at 1 before the delay, because WaitForSeconds counts scaled time
	/// and would never finish at 0.
	/// </summary>
	public void closenow()
	{
		thisSprite.IsVisible = false;
		Time.timeScale = 1f;

		StartCoroutine(removenowdelay());
	}
	
	public void Click()
    {
       
		StartCoroutine(makeclick());
	}


	IEnumerator removenowdelay()
	{
		yield return new WaitForSeconds(0.05f);
		
		Destroy(gameObject);
	}
	
	IEnumerator makeclick()
	{
        // The click report is awaited before the link opens and the ad closes.
        WWW www = new WWW("http://houseads.example/loadbanner.php?clicked=1&spotid=" + spotid + "&adid="+adid +"&bid=" + bundleid + "&deviceid=" + SystemInfo.deviceUniqueIdentifier);

        yield return www;
		
		Application.OpenURL(blink);
        closenow();
	}

    IEnumerator installcheck()
    {
        WWW www = new WWW("http://houseads.example/loadbanner.php?installcheck=1&spotid=" + spotid + "&adid="+adid +"&bid=" + bundleid + "&deviceid=" + SystemInfo.deviceUniqueIdentifier);

        yield return www;

        closenow();
    }
	
	IEnumerator impressionok()
	{
        WWW www = new WWW("http://houseads.example/loadbanner.php?impressieok=1&spotid=" + spotid + "&adid=" + adid + "&bid=" + bundleid + "&deviceid=" + SystemInfo.deviceUniqueIdentifier);

        yield return www;
	}
        
}
