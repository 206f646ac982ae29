using UnityEngine;

/// <summary>
/// The cover's panel, also the character select (GameManager.CurState 3): on the cover Play and
/// Roles; in select Prev and Next over the unlocked characters, Play and Back.
/// </summary>
public class CoverPanel : BasePanel {
	public GameObject PlayButton, RolesButton, RolesButton_NewMark, PrevButton, NextButton, BackButton;
	CanvasGroup canvasG;
	bool _isSelect = false;

	/// <summary>
	/// The panel is entered while still inactive, so the CanvasGroup is fetched here; the other
	/// callbacks only come after it.
	/// </summary>
	public override void onEnter () {
		this.gameObject.SetActive (true);
		_isSelect = GameManager.get.CurState == 3;
		ShowState ();

		if (canvasG == null) {
			canvasG = GetComponent<CanvasGroup> ();
		}
		canvasG.alpha = 1;
		canvasG.interactable = true;
		canvasG.blocksRaycasts = true;
	}

	public override void onPause () {
		canvasG.blocksRaycasts = false;
	}

	public override void onResume () {
		canvasG.blocksRaycasts = true;
		canvasG.alpha = 1;
	}

	public override void onExit () {
		canvasG.blocksRaycasts = false;
		canvasG.alpha = 0;
		this.gameObject.SetActive (false);
	}

	void ShowState(){
		PlayButton.SetActive (true);
		RolesButton.SetActive (!_isSelect);
		RolesButton_NewMark.SetActive (!_isSelect && GameDataManager.gameParam.hasNew);
		PrevButton.SetActive (_isSelect);
		NextButton.SetActive (_isSelect);
		BackButton.SetActive (_isSelect);
	}

	public void Click_Play(){
		if (_isSelect) {
			playClickSound ();
			UIManager.Instance.popPanel ();
			GameManager.get.SelectPlay ();
		} else if (GameManager.get.IsStart) {
			playClickSound ();
			UIManager.Instance.popPanel ();
			GameManager.get.Click_COVER_PLAY ();
		}
	}

	public void Click_Roles(){
		if (!GameManager.get.IsStart) {
			return;
		}
		playClickSound ();
		GameManager.get.ShowSelect ();
		_isSelect = true;
		ShowState ();
	}

	public void Click_Back(){
		if (!_isSelect) {
			return;
		}
		playClickSound ();
		GameManager.get.CloseSelect ();
		_isSelect = false;
		ShowState ();
	}

	public void Click_Prev(){
		Step (-1);
	}

	public void Click_Next(){
		Step (1);
	}

	/// <summary>
	/// Moves curRoler to the previous or next unlocked character ('1' in RolerConfig), wrapping
	/// around, and saves the choice.
	/// </summary>
	void Step(int dir){
		if (!_isSelect) {
			return;
		}
		playClickSound ();

		string config = GameDataManager.gameParam.RolerConfig;
		int i = GameDataManager.gameParam.curRoler;
		do {
			i = (i + dir + config.Length) % config.Length;
		} while (config [i] != '1' && i != GameDataManager.gameParam.curRoler);

		GameDataManager.gameParam.curRoler = i;
		GameManager.get.ChangeRoler ();
		GameDataManager.Instance.writeData ();
	}

	void playClickSound(){
		if (GameDataManager.gameParam.isSound) {
			Singleton_Normal<AudioController>.Instance.SoundPlay ("Button", 0.6f, 1f, 0f);
		}
	}
}
