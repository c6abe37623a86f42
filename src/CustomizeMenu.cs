/*
 * Drives the garage screen where parts of the current car are picked and restyled. While open,
 * Update re-runs SetLabels each frame; it pins one floating button to the part nearest the camera
 * in each category and hides that button beyond 7 units. A Select method flies the camera to that
 * part's viewpoint and fades the buttons. For wheels, spoilers and neon it also shows arrows that
 * cycle through variations, keeping the index in place on entry in prevIndex and the one on screen
 * in curIndex. Install charges the price and makes curIndex the new baseline. Deselect restores
 * prevIndex if nothing was bought and flies the camera back to the pose it left.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CustomizeMenu : MonoBehaviour
{
    /// <summary>
    /// Shared handle assigned only by SetCustomize; it stays null until that method has run.
    /// </summary>
    public static CustomizeMenu instance;

    public CustomizableCar thisCar;
    public dfFollowObject WheelArrows;
    public dfFollowObject ColorArrows;
    public dfFollowObject SpoilerArrows;
	public dfFollowObject NeonArrows;

    public dfFollowObject WheelButton;
    public dfFollowObject ColorButton;
    public dfFollowObject SpoilerButton;
	public dfFollowObject NeonButton;
	public dfFollowObject EngineButton;
	public dfFollowObject IntakeButton;
	public dfFollowObject BrakeButton;
	public dfFollowObject NitroButton;
	public dfFollowObject BodyButton;

    public Transform thisCamera;
    /// <summary>
    /// Camera pose saved at the start of each CameraAnimation, which DeselectAnimation later flies
    /// back to.
    /// </summary>
    private Vector3 lastPos, lastRot;
    /// <summary>
    /// open gates the per-frame SetLabels call in Update; inCustomize blocks a second Select until
    /// DeselectAnimation has finished its camera move.
    /// </summary>
    public bool open, inCustomize;
    /// <summary>
    /// prevIndex is the variation in place when a part was selected or last installed, and curIndex
    /// is the one on display. Both start equal, so a Deselect with no prior Select reverts nothing.
    /// </summary>
    private int prevIndex = 99, curIndex = 99;

	/// <summary>
	/// Picks the button set that SetLabels and FadeFollowObjects work on: engine, intake, brake,
	/// nitro and body when true; wheel, spoiler and neon when false.
	/// </summary>
	public bool inUpgrade;

    public dfButton installButton;
    /// <summary>
    /// Cost charged by Install; SetCustomizeObjects resets it to 1000 each time the menu opens.
    /// </summary>
    private int price;
	
    public void SetCustomize()
    {
        instance = this;
    }
	
	/// <summary>
	/// Keeps the buttons tracking the nearest parts as the camera moves; nothing runs until
	/// SetCustomizeObjects sets open.
	/// </summary>
	void Update ()
	{
		if(!open) return;
		SetLabels();
	}

	public void OpenCustomize()
	{
		// inUpgrade has to be set before SetCustomizeObjects, because the SetLabels call inside it
		// reads the flag to choose the button set.
		inUpgrade = false;
		SetCustomizeObjects();
	}
	
	public void OpenUpgrade()
	{
		inUpgrade = true;
		SetCustomizeObjects();
	}

	/// <summary>
	/// Binds the menu to the garage model of the account's current car and applies its saved
	/// customizeValues so the model shows them. It then resets the install button and the arrows,
	/// and sets open only at the end so Update starts refreshing labels.
	/// </summary>
	public void SetCustomizeObjects()
    {
        thisCar = Account.instance.Cars[Account.instance.CurrentCar].GarageModel.GetComponent<CustomizableCar>();

        thisCar.SetCar(Account.instance.Cars[Account.instance.CurrentCar].customizeValues);

        price = 1000;
        installButton.Text = "INSTALL " + price;
        installButton.IsVisible = false;

        SetLabels();

        WheelArrows.GetComponent<dfControl>().IsVisible = false;
        NeonArrows.GetComponent<dfControl>().IsVisible = false;
        SpoilerArrows.GetComponent<dfControl>().IsVisible = false;

        open = true;
    }

	/// <summary>
	/// Every category follows the same steps. If the car has parts of that kind, SelectClosest
	/// picks the one nearest the camera and stores it as the car's current part, which the Select
	/// methods later aim the camera at. Its button is shown and attached only while that part is
	/// under 7 units away; a part at 6.5 shows its button, one at 7.0 hides it.
	/// </summary>
	public void SetLabels()
    {
		if(inUpgrade)
		{
			float LabelVisibleDist = 7f;
			
			if(thisCar.Engine.Count > 0)
			{
				thisCar.currentEngine = SelectClosest(thisCar.Engine);
			
				if(Vector3.Distance(thisCamera.position, thisCar.currentEngine.Item.transform.position) < LabelVisibleDist)
				{
					EngineButton.gameObject.SetActive(true);
					EngineButton.attach = thisCar.currentEngine.Item;
					EngineButton.SetObject();
				}
				else
					EngineButton.gameObject.SetActive(false);
			}
			else
				EngineButton.gameObject.SetActive(false);
			
			if(thisCar.Intake.Count > 0)
			{
				thisCar.currentIntake = SelectClosest(thisCar.Intake);
			
				if(Vector3.Distance(thisCamera.position, thisCar.currentIntake.Item.transform.position) < LabelVisibleDist)
				{
					IntakeButton.gameObject.SetActive(true);
					IntakeButton.attach = thisCar.currentIntake.Item;
					IntakeButton.SetObject();
				}
				else
					IntakeButton.gameObject.SetActive(false);
			}
			else
				IntakeButton.gameObject.SetActive(false);
			
			if(thisCar.Brake.Count > 0)
			{
				thisCar.currentBrake = SelectClosest(thisCar.Brake);
			
				if(Vector3.Distance(thisCamera.position, thisCar.currentBrake.Item.transform.position) < LabelVisibleDist)
				{
					BrakeButton.gameObject.SetActive(true);
					BrakeButton.attach = thisCar.currentBrake.Item;
					BrakeButton.SetObject();
				}
				else
					BrakeButton.gameObject.SetActive(false);
			}
			else
				BrakeButton.gameObject.SetActive(false);

			if(thisCar.Nitro.Count > 0)
			{
				thisCar.currentNitro = SelectClosest(thisCar.Nitro);
			
				if(Vector3.Distance(thisCamera.position, thisCar.currentNitro.Item.transform.position) < LabelVisibleDist)
				{
					NitroButton.gameObject.SetActive(true);
					NitroButton.attach = thisCar.currentNitro.Item;
					NitroButton.SetObject();
				}
				else
					NitroButton.gameObject.SetActive(false);
			}
			else
				NitroButton.gameObject.SetActive(false);
			
			if(thisCar.Body.Count > 0)
			{
				thisCar.currentBody = SelectClosest(thisCar.Body);
			
				if(Vector3.Distance(thisCamera.position, thisCar.currentBody.Item.transform.position) < LabelVisibleDist)
				{
					BodyButton.gameObject.SetActive(true);
					BodyButton.attach = thisCar.currentBody.Item;
					BodyButton.SetObject();
				}
				else
					BodyButton.gameObject.SetActive(false);
			}
			else
				BodyButton.gameObject.SetActive(false);
		}
		else
		{
			float LabelVisibleDist = 7f;
			
	        if(thisCar.Wheels.Count > 0)
			{
				thisCar.currentWheel = SelectClosest(thisCar.Wheels);
				
				if(Vector3.Distance(thisCamera.position, thisCar.currentWheel.Item.transform.position) < LabelVisibleDist)
				{
					WheelButton.gameObject.SetActive(true);
					WheelButton.attach = thisCar.currentWheel.Item;
					WheelButton.SetObject();
				}
				else
					WheelButton.gameObject.SetActive(false);
			}
			else
				WheelButton.gameObject.SetActive(false);

			if(thisCar.Spoilers.Count > 0)
			{
				thisCar.currentSpoiler = SelectClosest(thisCar.Spoilers);
			
				if(Vector3.Distance(thisCamera.position, thisCar.currentSpoiler.Item.transform.position) < LabelVisibleDist)
				{
					SpoilerButton.gameObject.SetActive(true);
					SpoilerButton.attach = thisCar.currentSpoiler.Item;
					SpoilerButton.SetObject();
				}
				else
					SpoilerButton.gameObject.SetActive(false);
			}
			else
				SpoilerButton.gameObject.SetActive(false);
			
			// In this mode the neon button is hidden on every refresh.
			NeonButton.gameObject.SetActive(false);
		}
    }
	
	/// <summary>
	/// Linear scan by distance from the camera. The strict greater-than keeps the earlier entry on
	/// a tie, so distances 3, 2, 2 pick the second item. An empty list returns null, which is why
	/// callers check Count first.
	/// </summary>
	public CustomizableCar.CarPart SelectClosest(List<CustomizableCar.CarPart> items)
	{
        CustomizableCar.CarPart best = null;
        for(int i = 0; i < items.Count; i++)
		{
			if(best == null || (Vector3.Distance(thisCamera.position, best.Item.transform.position) > Vector3.Distance(thisCamera.position, items[i].Item.transform.position)))
			{
                best = items[i];
			}
		}
        return best;
	}

	/// <summary>
	/// Only stops the per-frame refresh; unlike CloseCustomize, it writes no values back.
	/// </summary>
	public void CloseUpgrade()
    {
        open = false;
    }
	
	public void CloseCustomize()
    {
        // The edited values go back to the account's current car entry before the menu stops
        // refreshing.
        Account.instance.Cars[Account.instance.CurrentCar].customizeValues = thisCar.customizeValues;
        open = false;
    }

	/// <summary>
	/// The upgrade selects all share this order: lock with inCustomize, start the camera move
	/// (which records the current pose as the return point), fade out the upgrade buttons, then
	/// hand the category to Garage.
	/// </summary>
	public void SelectEngine()
    {
        if(inCustomize) return;

        inCustomize = true;

        StartCoroutine(CameraAnimation(thisCar.currentEngine.CamPosition.position, thisCar.currentEngine.CamPosition.eulerAngles));
        FadeFollowObjects(true);
		
        Garage.instance.SelectEngine();
    }
	
	public void SelectIntake()
    {
        if(inCustomize) return;

        inCustomize = true;

        StartCoroutine(CameraAnimation(thisCar.currentIntake.CamPosition.position, thisCar.currentIntake.CamPosition.eulerAngles));
        FadeFollowObjects(true);
		
        Garage.instance.SelectIntake();
    }
	
	public void SelectBrake()
    {
        if(inCustomize) return;

        inCustomize = true;

        StartCoroutine(CameraAnimation(thisCar.currentBrake.CamPosition.position, thisCar.currentBrake.CamPosition.eulerAngles));
        FadeFollowObjects(true);
		
        Garage.instance.SelectWheel();
    }
	
	public void SelectNitro()
    {
        if(inCustomize) return;

        inCustomize = true;

        StartCoroutine(CameraAnimation(thisCar.currentNitro.CamPosition.position, thisCar.currentNitro.CamPosition.eulerAngles));
        FadeFollowObjects(true);
		
        Garage.instance.SelectTurbo();
    }
	
	public void SelectBody()
    {
        if(inCustomize) return;

        inCustomize = true;

        StartCoroutine(CameraAnimation(thisCar.currentBody.CamPosition.position, thisCar.currentBody.CamPosition.eulerAngles));
        FadeFollowObjects(true);
		
        Garage.instance.SelectBody();
    }

    /// <summary>
    /// Beyond the upgrade steps, this pins the arrows to the chosen wheel and fades them in. It
    /// also records the installed wheel index as the baseline that Install and Deselect compare
    /// against.
    /// </summary>
    public void SelectWheel()
    {
        if(inCustomize) return;

        inCustomize = true;

        StartCoroutine(CameraAnimation(thisCar.currentWheel.CamPosition.position, thisCar.currentWheel.CamPosition.eulerAngles));
        WheelArrows.attach = thisCar.currentWheel.Item;
        WheelArrows.SetObject();
        FadeFollowObjects(true);
        StartCoroutine(OpacityAnimation(WheelArrows.GetComponent<dfControl>(), false));
        prevIndex = thisCar.customizeValues.Wheel;
        curIndex = prevIndex;
    }

    /// <summary>
    /// Hides the current variation on every wheel, steps the index forward with wrap-around and
    /// shows the new one on all of them. Each wheel therefore needs at least as many variations as
    /// currentWheel; with 3 variations, index 2 goes to 0. The install button shows only while the
    /// displayed index differs from the baseline.
    /// </summary>
    public void NextWheel()
    {
        int value = thisCar.customizeValues.Wheel;
        foreach(var w in thisCar.Wheels)
        {
            w.Variations[value].SetActive(false);
        }

        if(value + 1 == thisCar.currentWheel.Variations.Count)
            value = 0;
        else
            value += 1;

        foreach(var w in thisCar.Wheels)
        {
            w.Variations[value].SetActive(true);
        }

        thisCar.customizeValues.Wheel = value;
        curIndex = value;

        installButton.IsVisible = value != prevIndex;
    }

    /// <summary>
    /// Mirror of NextWheel stepping backwards: with 3 variations, index 0 wraps to 2.
    /// </summary>
    public void PreviousWheel()
    {
        int value = thisCar.customizeValues.Wheel;
        foreach(var w in thisCar.Wheels)
        {
            w.Variations[value].SetActive(false);
        }

        if(value - 1 < 0)
            value = thisCar.currentWheel.Variations.Count - 1;
        else
            value -= 1;

        foreach(var w in thisCar.Wheels)
        {
            w.Variations[value].SetActive(true);
        }

        thisCar.customizeValues.Wheel = value;
        curIndex = value;

        installButton.IsVisible = value != prevIndex;
    }
	
	/// <summary>
	/// Same steps as SelectWheel for neon. currentNeon must already be set here, since SetLabels
	/// does not choose it.
	/// </summary>
	public void SelectNeon()
    {
        if(inCustomize) return;

        inCustomize = true;

        StartCoroutine(CameraAnimation(thisCar.currentNeon.CamPosition.position, thisCar.currentNeon.CamPosition.eulerAngles));
        NeonArrows.attach = thisCar.currentNeon.Item;
        NeonArrows.SetObject();
        FadeFollowObjects(true);
        StartCoroutine(OpacityAnimation(NeonArrows.GetComponent<dfControl>(), false));
        prevIndex = thisCar.customizeValues.Neon;
        curIndex = prevIndex;
    }

    /// <summary>
    /// Neon counterpart of NextWheel; every part in thisCar.Neon is indexed within the bound of
    /// currentNeon.
    /// </summary>
    public void NextNeon()
    {
        int value = thisCar.customizeValues.Neon;
        foreach(var w in thisCar.Neon)
        {
            w.Variations[value].SetActive(false);
        }

        if(value + 1 == thisCar.currentNeon.Variations.Count)
            value = 0;
        else
            value += 1;

        foreach(var w in thisCar.Neon)
        {
            w.Variations[value].SetActive(true);
        }

        thisCar.customizeValues.Neon = value;
        curIndex = value;

        installButton.IsVisible = value != prevIndex;
    }

    /// <summary>
    /// Backward step for neon; index 0 wraps to the last variation of currentNeon.
    /// </summary>
    public void PreviousNeon()
    {
        int value = thisCar.customizeValues.Neon;
        foreach(var w in thisCar.Neon)
        {
            w.Variations[value].SetActive(false);
        }

        if(value - 1 < 0)
            value = thisCar.currentNeon.Variations.Count - 1;
        else
            value -= 1;

        foreach(var w in thisCar.Neon)
        {
            w.Variations[value].SetActive(true);
        }

        thisCar.customizeValues.Neon = value;
        curIndex = value;

        installButton.IsVisible = value != prevIndex;
    }

    /// <summary>
    /// Spoiler counterpart of SelectWheel, with the installed spoiler index as the baseline.
    /// </summary>
    public void SelectSpoiler()
    {
        if(inCustomize) return;

        inCustomize = true;

        StartCoroutine(CameraAnimation(thisCar.currentSpoiler.CamPosition.position, thisCar.currentSpoiler.CamPosition.eulerAngles));
        SpoilerArrows.attach = thisCar.currentSpoiler.Item;
        SpoilerArrows.SetObject();
        FadeFollowObjects(true);
        StartCoroutine(OpacityAnimation(SpoilerArrows.GetComponent<dfControl>(), false));
        prevIndex = thisCar.customizeValues.Spoiler;
        curIndex = prevIndex;
    }

    /// <summary>
    /// Forward step across every spoiler, wrapping at currentSpoiler's variation count.
    /// </summary>
    public void NextSpoiler()
    {
        int value = thisCar.customizeValues.Spoiler;
        foreach(var w in thisCar.Spoilers)
        {
            w.Variations[value].SetActive(false);
        }

        if(value + 1 == thisCar.currentSpoiler.Variations.Count)
            value = 0;
        else
            value += 1;

        foreach(var w in thisCar.Spoilers)
        {
            w.Variations[value].SetActive(true);
        }

        thisCar.customizeValues.Spoiler = value;
        curIndex = value;

        installButton.IsVisible = value != prevIndex;
    }

    /// <summary>
    /// Backward step across every spoiler; index 0 wraps to the last variation.
    /// </summary>
    public void PreviousSpoiler()
    {
        int value = thisCar.customizeValues.Spoiler;
        foreach(var w in thisCar.Spoilers)
        {
            w.Variations[value].SetActive(false);
        }

        if(value - 1 < 0)
            value = thisCar.currentSpoiler.Variations.Count - 1;
        else
            value -= 1;

        foreach(var w in thisCar.Spoilers)
        {
            w.Variations[value].SetActive(true);
        }

        thisCar.customizeValues.Spoiler = value;
        curIndex = value;

        installButton.IsVisible = value != prevIndex;
    }

    /// <summary>
    /// Charges only when the balance covers the price; 1500 against 1000 leaves 500. The displayed
    /// variation then becomes the baseline, so a later Deselect keeps it instead of reverting.
    /// </summary>
    public void Install()
    {
        if(Account.instance.Money - price >= 0)
        {
            Account.instance.Money -= price;
            prevIndex = curIndex;

            Garage.instance.SetCredits();
            Account.instance.Save();
            Garage.instance.buySound.Play();
            installButton.IsVisible = false;

            Analytics.gua.sendEventHit("Store", "CustomizePart", null, 0);
            // GetCurrentMethod().Name yields Install here, so the tutorial check is keyed on this
            // method's own name.
            TutorialManager.instance.CheckTutorial(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
        else
        {
            // With too little money, the balance, the indices and the install button stay as they
            // are, and the player is sent to the shop.
            Garage.instance.OpenGoToShop();
            return;
        }
    }

    /// <summary>
    /// With fadeOut true, the buttons of the current mode fade out. With false they fade back in,
    /// while any arrows still visible get !fadeOut and so fade out. A fade-out ends by hiding the
    /// control.
    /// </summary>
    public void FadeFollowObjects(bool fadeOut)
    {
        if(inUpgrade)
		{
			StartCoroutine(OpacityAnimation(EngineButton.GetComponent<dfControl>(), fadeOut));
			StartCoroutine(OpacityAnimation(IntakeButton.GetComponent<dfControl>(), fadeOut));
			StartCoroutine(OpacityAnimation(BrakeButton.GetComponent<dfControl>(), fadeOut));
			StartCoroutine(OpacityAnimation(NitroButton.GetComponent<dfControl>(), fadeOut));
			StartCoroutine(OpacityAnimation(BodyButton.GetComponent<dfControl>(), fadeOut));
		}
		else
		{
			StartCoroutine(OpacityAnimation(WheelButton.GetComponent<dfControl>(), fadeOut));
			StartCoroutine(OpacityAnimation(SpoilerButton.GetComponent<dfControl>(), fadeOut));
			StartCoroutine(OpacityAnimation(NeonButton.GetComponent<dfControl>(), fadeOut));
	        if(!fadeOut)
	        {
	            if(WheelArrows.GetComponent<dfControl>().IsVisible)
	                StartCoroutine(OpacityAnimation(WheelArrows.GetComponent<dfControl>(), !fadeOut));
	            if(SpoilerArrows.GetComponent<dfControl>().IsVisible)
	                StartCoroutine(OpacityAnimation(SpoilerArrows.GetComponent<dfControl>(), !fadeOut));
	            if(NeonArrows.GetComponent<dfControl>().IsVisible)
	                StartCoroutine(OpacityAnimation(NeonArrows.GetComponent<dfControl>(), !fadeOut));
	        }
		}
    }

    /// <summary>
    /// The category to revert is chosen by which arrow control is still visible, so this check must
    /// run before DeselectAnimation fades the arrows out. Reverting hides curIndex and shows
    /// prevIndex on every part of that kind; if Install ran after selection, the two match and
    /// nothing changes.
    /// </summary>
    public void Deselect()
    {
        if(prevIndex != curIndex)
        {
            if(WheelArrows.GetComponent<dfControl>().IsVisible)
            {
                foreach(var x in thisCar.Wheels)
                {
                    x.Variations[curIndex].SetActive(false);
                    x.Variations[prevIndex].SetActive(true);
                }
                thisCar.customizeValues.Wheel = prevIndex;
            }
            else if(SpoilerArrows.GetComponent<dfControl>().IsVisible)
            {
                foreach(var x in thisCar.Spoilers)
                {
                    x.Variations[curIndex].SetActive(false);
                    x.Variations[prevIndex].SetActive(true);
                }
                thisCar.customizeValues.Spoiler = prevIndex;
            }
            else if(NeonArrows.GetComponent<dfControl>().IsVisible)
            {
                foreach(var x in thisCar.Neon)
                {
                    x.Variations[curIndex].SetActive(false);
                    x.Variations[prevIndex].SetActive(true);
                }
                thisCar.customizeValues.Neon = prevIndex;
            }
        }

        installButton.IsVisible = false;
        StartCoroutine(DeselectAnimation());
    }

    /// <summary>
    /// The fades run alongside the camera return. inCustomize is cleared only after the camera
    /// arrives, so no new Select can start mid-flight.
    /// </summary>
    private IEnumerator DeselectAnimation()
    {
        if(inUpgrade) Garage.instance.DeselectUpgrade();
        FadeFollowObjects(false);

        yield return StartCoroutine(CameraAnimation(lastPos, lastRot));

        inCustomize = false;
    }

    /// <summary>
    /// Changes opacity by Time.deltaTime / 0.6 per frame, about 1.67 per second. Fading out goes
    /// from 0.85 until it falls below 0.01, then hides the control. Fading in starts at 0 with the
    /// control shown and stops past 0.84. Each direction takes roughly half a second.
    /// </summary>
    private IEnumerator OpacityAnimation(dfControl item, bool fadeOut)
    {
        if(fadeOut)
        {
            item.Opacity = 0.85f;
            while(item.Opacity >= 0.01f)
            {
                float speed = Time.deltaTime / 0.6f; 
                item.Opacity -= speed;
                yield return new WaitForEndOfFrame(); 
            }
            item.IsVisible = false;
            yield return null;
        }
        else
        {
            item.Opacity = 0f;
            item.IsVisible = true;
            while(item.Opacity <= 0.84f)
            {
                float speed = Time.deltaTime / 0.6f; 
                item.Opacity += speed;
                yield return new WaitForEndOfFrame(); 
            }
            yield return null;
        }
    }

    /// <summary>
    /// Moves and turns the camera with a sine ease-out over speed seconds. At elapsedTime 0.5 the
    /// factor is sin(pi/4), about 0.71, so the camera is 71% of the way there. LerpAngle on each
    /// Euler axis takes the short way around 360 degrees.
    /// </summary>
    private IEnumerator CameraAnimation(Vector3 toPos, Vector3 toRot)
    {
        lastPos = thisCamera.position;
        lastRot = thisCamera.eulerAngles;

        Vector3 startPos = thisCamera.position;
        Vector3 endPos = toPos;
        float elapsedTime = 0f;

        Vector3 startRot = thisCamera.eulerAngles; 
        Vector3 endRot = toRot;
        float speed = 1f;

        // The loop ends on position alone, within 0.1 units. If the target is already that close,
        // neither position nor rotation is changed.
        while(Vector3.Distance(thisCamera.position, endPos) > 0.1f)
        {
            thisCamera.position = Vector3.Lerp(startPos, endPos, Mathf.Sin(elapsedTime / speed * (Mathf.PI*0.5f)));

            float angleX = Mathf.LerpAngle(startRot.x, endRot.x, Mathf.Sin(elapsedTime / speed * (Mathf.PI*0.5f)));
            float angleY = Mathf.LerpAngle(startRot.y, endRot.y, Mathf.Sin(elapsedTime / speed * (Mathf.PI*0.5f)));
            float angleZ = Mathf.LerpAngle(startRot.z, endRot.z, Mathf.Sin(elapsedTime / speed * (Mathf.PI*0.5f)));
            thisCamera.eulerAngles = new Vector3(angleX, angleY, angleZ);

            // Clamping at speed holds the factor at 1 once time is up, so the final frames sit on
            // the target and the distance test can end the loop.
            elapsedTime = Mathf.Clamp(elapsedTime + Time.deltaTime, 0, speed);
            yield return new WaitForEndOfFrame();
        }
        yield return null;
    }
}
