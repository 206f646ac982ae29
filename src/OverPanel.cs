/*
 * Drives the end-of-run results screen. On entry, ShowPanel records a new best distance and candy
 * total, submits them to the leaderboard service while it is working, and chains fades that reveal
 * the candy gain before taps are allowed. The lifecycle overrides toggle the CanvasGroup so that
 * only the top panel takes raycasts. Some buttons act in place (leaderboards, rating, share,
 * rewarded ad). The others go through Clicked_Change, which fades the panel out, runs the game or
 * map transition, kills looping tweens and pops the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Strings passed to OnPushPanel must match these member names exactly, because Enum.Parse is
/// called without ignoreCase.
/// </summary>
public enum UIPanelType{ CoverPanel, GamePanel, OverPanel }

public class OverPanel : BasePanel {
	public Sprite[] ShowRolerArr;
	public Sprite[] ShowCubeArr;
	/// <summary>
	/// Cached in Start; the lifecycle overrides do nothing while it is still null, whereas
	/// ShowPanel fetches the CanvasGroup itself.
	/// </summary>
	CanvasGroup canvasG;
	public GameObject TipImage, PlusImage;
	public GameObject RolerButton, RolerButton_NewMark, RankButton, HomeButton, StarButton, ShareButton, MediaButton;
	public Text ScoreText, BestText, SugerText, MediaText, PlusText;
	/// <summary>
	/// False from the start of ShowPanel until the tip image finishes fading in, and false again
	/// once a transition starts, so a second tap cannot start another transition.
	/// </summary>
	bool _isCanTap = false;

	void Start(){
		if (canvasG == null) {
			canvasG = GetComponent<CanvasGroup> ();
		}
	}

	public void OnClosePanel(){
        UIManager.Instance.popPanel();
	}

	public void OnPushPanel(string type){
		// Enum.Parse throws ArgumentException for a name that is not a UIPanelType member.
		UIPanelType _UIType = (UIPanelType)System.Enum.Parse(typeof(UIPanelType), type);
        UIManager.Instance.pushPanel(_UIType);
	}

    public override void onPause () {
		if (canvasG == null) {
			return;
		}

        // The panel stays visible while another panel covers it, but stops receiving clicks.
        canvasG.blocksRaycasts = false;
    }

    public override void onExit () {
		if (canvasG == null) {
			return;
		}
		
		canvasG.blocksRaycasts = false;
		canvasG.alpha = 0;
		// Deactivating the object is undone only by ShowPanel, which reactivates it.
		this.gameObject.SetActive(false);
    }

    public override void onResume () {
		if (canvasG == null) {
			return;
		}

        canvasG.blocksRaycasts = true;
		canvasG.alpha = 1;
    }

    public override void onEnter () {
		// Called before the null check, so the results are filled in even before Start has cached
		// canvasG.
		ShowPanel ();
		
		if (canvasG == null) {
			return;
		}
        
		canvasG.blocksRaycasts = true;
		canvasG.alpha = 1;
    }

	void Update(){

	}

	void ShowPanel(){
		this.gameObject.SetActive (true);
		_isCanTap = false;
		// The panel starts fully transparent; the DOFade below brings the alpha back to 1.
		GetComponent<CanvasGroup>().alpha = 0;
		GetComponent<CanvasGroup>().interactable = false;
		TipImage.GetComponent<Image>().color = new Color(1, 1, 1, 0);
		RolerButton_NewMark.SetActive (false);

		MediaButton.SetActive (false);
		PlusImage.GetComponent<Image> ().color = new Color (1, 1, 1, 0);
		PlusText.color = new Color (1, 1, 1, 0);

        //Score
		ScoreText.text = GameDataManager.gameParam.curDis.ToString ();
		// Only a strictly greater distance counts as a new best; an equal score takes the else
		// branch and stays plain yellow.
		if (GameDataManager.gameParam.maxDis < GameDataManager.gameParam.curDis) {
			GameDataManager.gameParam.maxDis = GameDataManager.gameParam.curDis;
			ScoreText.color = new Color (2.3535354f, 50/255f, 50/255f);
			// This infinite yoyo loop keeps running until Clicked_Change calls DOKill on
			// ScoreText.
			ScoreText.DOColor (Color.yellow, 2f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);

			if(Singleton_Normal<GameServerManager>.Instance.IsWorking){
				Singleton_Normal<GameServerManager>.Instance.SubmitScore ("Score", GameDataManager.gameParam.maxDis);
			}
		} else {
			ScoreText.color = Color.yellow;
		}
		BestText.text = GameDataManager.gameParam.maxDis.ToString ();
		// The score's x position depends on how many digits the best value has. For example, a
		// best of 57 has two digits, which gives x = -302.
		if (BestText.text.Length == 1) {
			ScoreText.transform.localPosition = new Vector3 (-319, 150, 0);
		}
		if (BestText.text.Length == 2) {
			ScoreText.transform.localPosition = new Vector3 (-302, 150, 0);
		}
		if (BestText.text.Length == 3) {
			ScoreText.transform.localPosition = new Vector3 (-281, 150, 0);
		}
		if (BestText.text.Length == 4) {
			ScoreText.transform.localPosition = new Vector3 (-247, 150, 0);
		}
		// The share button sits after the score's digits. With a best of 57 and a score of 9, x =
		// -302 + (1 + 1) * 45 = -212.
		ShareButton.transform.localPosition = new Vector3 (ScoreText.transform.localPosition.x + (ScoreText.text.Length + 1) * 45, 219, 0);

        //Suger
        int _nSuger = GameDataManager.gameParam.curSuger;
        // _nSuger holds the total before this run's gain is added, so the counter tween later
        // counts up from the old value.
        SugerText.text = _nSuger.ToString();
        GameDataManager.gameParam.curSuger += GameDataManager.gameParam.addSuger;
		if (GameDataManager.gameParam.maxSuger < GameDataManager.gameParam.curSuger) {
			GameDataManager.gameParam.maxSuger = GameDataManager.gameParam.curSuger;

			if(Singleton_Normal<GameServerManager>.Instance.IsWorking){
				Singleton_Normal<GameServerManager>.Instance.SubmitScore ("Candy", GameDataManager.gameParam.maxSuger);
			}
        }

		// Runs after curSuger has been raised, so the unlock check sees the new total; hasNew is
		// read only afterwards.
		GameManager.get.CheckRolerUnlock();

		if (GameDataManager.gameParam.hasNew) {
			RolerButton_NewMark.SetActive (true);
		} else {
			RolerButton_NewMark.SetActive (false);
		}
        
		GetComponent<CanvasGroup>().interactable = true;
        // The callback fires once the 0.4 s fade-in completes, and the gain reveal and the tap
        // unlock are chained from it.
        GetComponent<CanvasGroup>().DOFade(1, 0.4f).OnComplete(()=>{
			GetComponent<CanvasGroup>().interactable = true;

			if (GameDataManager.gameParam.addSuger > 0) {
				PlusText.text = GameDataManager.gameParam.addSuger.ToString ();
				// The plus icon moves 37 units right for each extra digit of the new total. For
				// example, a total of 120 gives -234 + 2 * 37 = -160.
				PlusImage.transform.localPosition = new Vector3 (-234 + (GameDataManager.gameParam.curSuger.ToString ().Length - 1) * 37, -69f, 0f);
				//Effects

				PlusImage.GetComponent<Image> ().DOFade (0.7f, 0.2f).SetDelay (0.2f).OnComplete (() => {
	                // How long the icon stays visible grows with the number of digits in the gain.
	                PlusImage.GetComponent<Image>().DOFade(0, 0.2f).SetDelay(0.3f +	PlusText.text.Length * 0.3f);
				});
				PlusText.DOFade (0.7f, 0.2f).SetDelay (0.2f).OnComplete (() => {
					PlusText.DOFade (0, 0.2f).SetDelay (0.3f + PlusText.text.Length * 0.2f);
					int _addSuger = _nSuger;
					// Interpolates a local int from the old total to the new one over 0.3 s plus
					// 0.2 s per digit; a gain of "20" takes 0.7 s. SetUpdate(true) makes the tween
					// use unscaled time.
					DOTween.To (()=> _addSuger, x=> _addSuger = x, GameDataManager.gameParam.curSuger, 0.3f + PlusText.text.Length * 0.2f).SetUpdate(true)
	                .OnUpdate(()=>{
	                    SugerText.text = _addSuger.ToString();
	                }).OnComplete(()=>{
		                // Random.Range(0, 10) returns 0 to 9, so "< 5" passes for 5 of the 10
		                // values. The button is offered on half of the eligible runs, and only for
		                // runs longer than 15 on a non-PC version.
		                if(GameDataManager.gameParam.isShowAds && GameManager.get.curVersionType != GameManager.VersionType.PC && GameDataManager.gameParam.curDis > 15 && UnityEngine.Random.Range(0, 10) < 5){
							MediaButton.transform.GetComponent<CanvasGroup>().alpha = 0;
		                    MediaButton.SetActive(true);
		                    MediaButton.transform.GetComponent<CanvasGroup>().DOFade(1, 0.3f);
						}
					});
				});
			}

            // Runs whether or not there was a gain; its delay grows with the length of PlusText's
            // current text.
            TipImage.GetComponent<Image>().DOFade(1, 0.5f).SetDelay(0.3f + PlusText.text.Length * 0.3f).OnComplete(()=>{
                TipImage.GetComponent<Image>().DOFade(0.6f, 0.6f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);

                // The only place where taps are re-enabled after the panel is shown.
                _isCanTap = true;
			});
        });

		// An interstitial ad is shown when resetTime is even and at least 3 (4, 6, 8, ...) on a
		// non-PC version, and Random.Range(0, 10) <= 2 passes for 3 of the 10 values. It starts
		// right away, without waiting for the fade.
		if (GameDataManager.gameParam.isShowAds && GameDataManager.gameParam.resetTime >= 3 && GameDataManager.gameParam.resetTime % 2 == 0 && GameManager.get.curVersionType != GameManager.VersionType.PC && UnityEngine.Random.Range(0, 10) <= 2) {
			AdServerManager.Instance.ShowAd_Normal ();
		}

		GameManager.get.CheckAchievements ();
	}

	/// <summary>
	/// The type argument selects the transition; null or an unrecognised value only closes the
	/// panel once the fade-out ends.
	/// </summary>
	void Clicked_Change(string type){
		if (!_isCanTap) {
			return;
		}

		playClickSound ();

		_isCanTap = false;

		GetComponent<CanvasGroup>().interactable = false;
        GetComponent<CanvasGroup>().DOFade(0, 0.5f).OnComplete(()=>{
			if(type != null){
				if(type == "play"){
					GameManager.get.Restart();
				}else if(type == "cover"){
					MapManager.get.ReturnCover();
				}else if(type == "select"){
					MapManager.get.ReturnSelect();
				}
			}

			// DOKill(false) stops the looping tweens without jumping them to their end values, so
			// the next ShowPanel sets colours and alpha afresh.
			ScoreText.DOKill(false);
			TipImage.GetComponent<Image>().DOKill(false);
			PlusImage.GetComponent<Image>().DOKill(false);
			PlusText.DOKill(false);
			OnClosePanel();
        });
	}

	void playClickSound(){
        if(GameDataManager.gameParam.isSound){
			Singleton_Normal<AudioController>.Instance.SoundPlay ("Button", 0.6f, 1f, 0f);
		}
	}

	/// <summary>
	/// Callback passed to OpenServer. When isR is true, it resubmits any stored bests above zero
	/// and opens the leaderboards; otherwise it shows the offline notice in the language chosen by
	/// the "CN" check.
	/// </summary>
	void initGCR(bool isR){
		if (isR) {
			if(GameDataManager.gameParam.maxDis > 0){
				Singleton_Normal<GameServerManager>.Instance.SubmitScore ("Score", GameDataManager.gameParam.maxDis);
			}
			if(GameDataManager.gameParam.maxSuger > 0){
				Singleton_Normal<GameServerManager>.Instance.SubmitScore ("Candy", GameDataManager.gameParam.maxSuger);
			}
			Singleton_Normal<GameServerManager>.Instance.ShowAllLeaderBoards ();
		} else {
			SA.Common.Pattern.Singleton<UM_NotificationController>.Instance.ShowNotificationPoup (string.Empty, (GameDataManager.gameParam.language == "CN")? "無法連接到網絡" : "No internet connection");
		}
	}

	public void Click_Play(){
		Clicked_Change ("play");
	}

	public void Click_RolerButton(){
		Clicked_Change ("select");
	}

	public void Click_RankButton(){
		playClickSound ();

		// Ios only shows the offline notice when the service is down. Google instead tries to open
		// a connection, and initGCR handles the result. The other versions only explain that
		// leaderboards are unavailable.
		switch (GameManager.get.curVersionType) {
		case GameManager.VersionType.Ios:
            if (Singleton_Normal<GameServerManager>.Instance.IsWorking) {
				Singleton_Normal<GameServerManager>.Instance.ShowAllLeaderBoards();
            }else{
				SA.Common.Pattern.Singleton<UM_NotificationController>.Instance.ShowNotificationPoup (string.Empty, (GameDataManager.gameParam.language == "CN")? "無法連接到網絡" : "No internet connection");
            }
			break;
		case GameManager.VersionType.Google:
			if (Singleton_Normal<GameServerManager>.Instance.IsWorking) {
				Singleton_Normal<GameServerManager>.Instance.ShowAllLeaderBoards();
			}else{
				Singleton_Normal<GameServerManager>.Instance.OpenServer (initGCR);
			}
			break;
		case GameManager.VersionType.Taptap:
			SA.Common.Pattern.Singleton<UM_NotificationController>.Instance.ShowNotificationPoup (string.Empty, (GameDataManager.gameParam.language == "CN")? "測試版不包含排行榜" : "Beta version not include leaderboards");
			break;
		case GameManager.VersionType.Amazon:
			SA.Common.Pattern.Singleton<UM_NotificationController>.Instance.ShowNotificationPoup (string.Empty, (GameDataManager.gameParam.language == "CN")? "當前版本不包含排行榜" : "Current version not include leaderboards");
			break;
		case GameManager.VersionType.PC:
			SA.Common.Pattern.Singleton<UM_NotificationController>.Instance.ShowNotificationPoup (string.Empty, (GameDataManager.gameParam.language == "CN")? "桌面版不包含排行榜" : "PC version not include leaderboards");
			break;
		}
	}

	public void Click_HomeButton(){
		Clicked_Change ("cover");
	}

	public void Click_StarButton(){
		playClickSound ();
		
		switch (GameManager.get.curVersionType) {
		case GameManager.VersionType.Ios:
			MUtilsox.Instance.OpenStoreURL ("YOUR_APP_STORE_ID");
			break;
		case GameManager.VersionType.Google:
			MUtilsox.Instance.OpenStoreURL (Application.identifier);
			break;
		case GameManager.VersionType.Taptap:
			Application.OpenURL(string.Format("https://www.taptap.com/app/{0}", "YOUR_TAPTAP_APP_ID"));
			break;
		case GameManager.VersionType.Amazon:
			Application.OpenURL ("https://studio.example/");
			break;
		case GameManager.VersionType.PC:
			Application.OpenURL ("https://studio.example/");
			break;
		}
	}

	public void Click_ShareButton(){
		playClickSound ();
		StartCoroutine (DoShareScreenshot ());
	}

	IEnumerator DoShareScreenshot(){
		// Waits until the current frame has finished rendering before the cameras are redirected
		// into a texture.
		yield return new WaitForEndOfFrame ();
		
		GameManager.get.ShotPanel.SetActive (true);

        GameManager.get.ShotPanel.transform.Find("Text").GetComponent<Text>().text = GameDataManager.gameParam.curDis.ToString();
        // The arrays are indexed by curRoler and BgIndex, so each array needs an entry for every
        // value those fields can take.
        GameManager.get.ShotPanel.transform.Find("ShowRoler").GetComponent<Image>().sprite = ShowRolerArr[GameDataManager.gameParam.curRoler];
        GameManager.get.ShotPanel.transform.Find("ShowCube").GetComponent<Image>().sprite = ShowCubeArr[MapManager.get.BgIndex];

        string shareStr = "OMG! I jumped " + GameDataManager.gameParam.curDis + " Steps in #DropRoad. \n";
		switch (GameManager.get.curVersionType) {
		case GameManager.VersionType.Ios:
			shareStr += "https://itunes.apple.com/app/drop-road/idYOUR_APP_STORE_ID";
			break;
		case GameManager.VersionType.Google:
			shareStr += string.Format ("http://play.google.com/store/apps/details?id={0}", Application.identifier);
			break;
		case GameManager.VersionType.Taptap:
			shareStr += string.Format("https://www.taptap.com/app/{0}", "YOUR_TAPTAP_APP_ID");
			break;
		case GameManager.VersionType.PC:
			shareStr += "https://studio.example/";
			break;
		case GameManager.VersionType.Amazon:
			shareStr += "https://studio.example/";
			break;
		}
		
		int width = 512;
		int height = 512;
		// BGCamera renders first and SCamera second into the same texture, so the second camera's
		// output is drawn over the background.
		RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 0);
        GameManager.get.BGCamera.targetTexture = rt;
        GameManager.get.BGCamera.Render();
        GameManager.get.SCamera.targetTexture = rt;
        GameManager.get.SCamera.Render();
        RenderTexture.active = rt;  
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);  
        // Copies a 512 by 512 square centred on the screen. On a 1080 by 1920 screen the square
        // starts at (284, 704).
        tex.ReadPixels(new Rect((Screen.width - width) / 2, (Screen.height - height) / 2, width, height), 0, 0 );
		tex.Apply();

		// Sharing is called while the texture still exists. Afterwards the cameras render to the
		// screen again, ShotPanel is hidden, and both textures are destroyed.
		UM_ShareUtility.ShareMedia (string.Empty, shareStr, tex);
		
		GameManager.get.SCamera.targetTexture = null;
        GameManager.get.BGCamera.targetTexture = null;
		RenderTexture.active = null;
        GameManager.get.ShotPanel.SetActive(false);
        Object.Destroy(tex);
        Object.Destroy(rt);
	}

	public void Click_MediaButton(){
		playClickSound ();
		// RewardAdOver is called back with whether the reward was earned.
		AdServerManager.Instance.ShowAd_Reward (RewardAdOver);
	}

	/// <summary>
	/// Hides the offer button whatever the outcome. Only when isAll is true does it grant candy,
	/// replaying ShowPanel's gain reveal without the ad-offer branch.
	/// </summary>
	public void RewardAdOver(bool isAll){
        MediaButton.SetActive(false);
		if (isAll) {
            // The gain is fixed at 20, so the addSuger > 0 check below always passes on this path.
            GameDataManager.gameParam.addSuger = 20;
            int _nSuger = GameDataManager.gameParam.curSuger;
            SugerText.text = _nSuger.ToString();
            GameDataManager.gameParam.curSuger += GameDataManager.gameParam.addSuger;
            // adsTime counts how many rewarded grants have been made.
            GameDataManager.gameParam.adsTime++;

			GameManager.get.CheckRolerUnlock();

			if (GameDataManager.gameParam.hasNew) {
				RolerButton_NewMark.SetActive (true);
			}

			if (GameDataManager.gameParam.addSuger > 0) {
				PlusText.text = GameDataManager.gameParam.addSuger.ToString ();
				PlusImage.transform.localPosition = new Vector3 (-234 + (GameDataManager.gameParam.curSuger.ToString ().Length - 1) * 37, -69f, 0f);
				//Effects

				PlusImage.GetComponent<Image> ().DOFade (0.7f, 0.2f).SetDelay (0.2f).OnComplete (() => {
					PlusImage.GetComponent<Image> ().DOFade (0, 0.2f).SetDelay (0.3f + PlusText.text.Length * 0.3f);
				});
				PlusText.DOFade (0.7f, 0.2f).SetDelay (0.2f).OnComplete (() => {
					// This hold is 0.1 s shorter than ShowPanel's, and it matches the counter
					// duration below, which is 0.2 s plus 0.2 s per digit.
					PlusText.DOFade (0, 0.2f).SetDelay (0.2f + PlusText.text.Length * 0.2f);
					int _addSuger = _nSuger;
					DOTween.To (()=> _addSuger, x=> _addSuger = x, GameDataManager.gameParam.curSuger, 0.2f + PlusText.text.Length * 0.2f).SetUpdate(true)
					.OnUpdate(()=>{
						SugerText.text = _addSuger.ToString();
					});
				});
			}
		}
	}
}
