/*
 * Runs a single-scene hopping game as a Unity MonoBehaviour reachable through a static handle.
 * Awake loads saved data, starts platform services by build type, rechecks character unlocks and
 * builds the cover scene. An integer state picks the behaviour: 0 is the cover, 1 is a run and 3
 * is character select. In state 1, Update turns mouse and keyboard input into a letter R, L or W
 * for JumpTo, which asks MapManager for the next cell and tweens the character with DOTween, and
 * LateUpdate moves the camera and a height-scaled shadow after it. A fall goes through Drop to
 * Over, which hands the candy count to GameDataManager and pushes the over panel, while ShowCover,
 * ShowSelect and SelectPlay lead back through Cover or Click_COVER_PLAY into GameStart. Flags such
 * as _isStart, _isFly, _isBack and _isSuper gate input and are mostly set or cleared inside tween
 * callbacks, so the timing of those callbacks decides when the player can act.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System;

public class GameManager : MonoBehaviour {
    /// <summary>
    /// Build target that picks which platform services Awake starts; WP matches no case there, so
    /// like PC it starts none.
    /// </summary>
    public enum VersionType
    {
        Google,Taptap,Ios,PC,Amazon,WP
    }

    /// <summary>
    /// Static handle set in Awake, so it is null until this component has woken, and the last
    /// instance to wake replaces any earlier one.
    /// </summary>
    public static GameManager get;

    /// <summary>
    /// Base hop time in seconds; most timings in this class are multiples of it, e.g. the start
    /// drop in GameStart takes JumpSpeed * 2 = 0.7 s with the default 0.35.
    /// </summary>
    public float JumpSpeed =0.35f;
    /// <summary>
    /// Scale the in-run character returns to after the start landing and at the end of super.
    /// </summary>
    public float RoleSize_Def = 1.0f;
    /// <summary>
    /// Scale the character grows to in super_Begin; getShadowP multiplies by the local scale, so a
    /// grown character casts a larger shadow.
    /// </summary>
    public float RoleSize_Super = 1.5f;
    /// <summary>
    /// Super length in seconds, but Update counts frames against SuperTimeMax * 60, so the default
    /// 18 means 1080 frames, which equals 18 s only at the 60 fps target set in Awake.
    /// </summary>
    public float SuperTimeMax = 18.0f;

    public VersionType curVersionType = VersionType.PC;//构建appStore时更改类型

    public Camera MCamera;
    public Camera BGCamera;
    public Camera SCamera;
    public Light LMain;

    /// <summary>
    /// Parent moved by every run jump tween; GameStart spawns the current character as its child,
    /// and the camera and shadow follow its position.
    /// </summary>
    public GameObject RolerContent;
    public GameObject MapCountent;
    public GameObject Shadow;
    public GameObject VFX_Suger;
    public GameObject VFX_SP;
    public GameObject VFX_Santa;
    public GameObject VFX_Trap;

    /// <summary>
    /// Extra object switched on for a flight from fly_Begin and off again in fly_End and GameStart.
    /// </summary>
    public GameObject ROLE_SP;

    /// <summary>
    /// Character prefabs indexed by gameParam.curRoler, the same index used for ShadowSizeParam,
    /// JumpSoundParam and RolerUnlockParam.
    /// </summary>
    public GameObject[] RolerList;
    public GameObject CoverPref;

    public GameObject GamePanel;
    public GameObject TipPanel;
    public GameObject ShotPanel;

    public GameObject SugerUI_Pref;
    public GameObject GiftBox_Pref;
    public GameObject Snow;
    public GameObject V2Countent;

    public float DefGiftTime = 7200000f;

    /// <summary>
    /// 0 while on the cover, 1 during a run, 3 in character select; Update acts only on 1 and
    /// LateUpdate only on 0 and 1.
    /// </summary>
    private int _curState = 0;
    /// <summary>
    /// True until the first landing in GameStart, which then shows the guided tips once; later runs
    /// get the static tips.
    /// </summary>
    private bool _isFrist = true;
    /// <summary>
    /// Master input gate: false during intros, drops, select and the cover exit, true once a
    /// landing or cover animation finishes.
    /// </summary>
    private bool _isStart = false;
    /// <summary>
    /// Reset at each start landing; the first JumpTo of a run sets it and hides the tips, so tips
    /// are hidden only once per run.
    /// </summary>
    private bool _isRun = false;
    /// <summary>
    /// Edge flag for the mouse button so holding it down gives one jump, not one per frame.
    /// </summary>
    private bool _isDown = false;
    /// <summary>
    /// True while bouncing back off a trap; it blocks Update and normal JumpTo calls, but JumpTo
    /// with isSp set still passes.
    /// </summary>
    private bool _isBack = false;
    /// <summary>
    /// True from eating a type 4 cell in scene 0 until fly_End; Update and JumpTo return early
    /// while it is set.
    /// </summary>
    private bool _isFly = false;
    private bool _isSuper = false;
    /// <summary>
    /// True from bell_Begin until bell_End or StopBell.
    /// </summary>
    private bool _isBell = false;
    /// <summary>
    /// Set by the Santa sequence callback at 2.05 s and cleared by bell_Begin, bell_End and
    /// StopBell.
    /// </summary>
    private bool _isSantaCome = false;

    /// <summary>
    /// Horizontal offset the camera keeps ahead of the character in LateUpdate.
    /// </summary>
    private float FlowXdis = 4;
    /// <summary>
    /// Frame counter for super; -1 marks the grow tween and -2 the shrink tween, and Update only
    /// counts up from 0 or more, so the timer stands still while either runs.
    /// </summary>
    private float _curSuperTime = 0.0f;
    /// <summary>
    /// Candies eaten in the current run; zeroed in GameStart, raised by EatSuger and copied to
    /// addSuger in Over.
    /// </summary>
    private int _curSugerCount = 0;

    private Vector3 TargetPos;
    /// <summary>
    /// Base shadow opacity, 150 / 255, about 0.588.
    /// </summary>
    private float ShoadowAlpha = 150.0f / 255.0f;
    private Color _tempShadowColor;
    /// <summary>
    /// Per-renderer material from Awake, so the alpha changes below affect only this shadow.
    /// </summary>
    private Material _tempShadowMaterial;
    private Material _tempRolerMaterial;
    /// <summary>
    /// Looping tip sequence built in ShowTips_Guid and killed in HideTips.
    /// </summary>
    private Sequence _S;

    /// <summary>
    /// In-run character under RolerContent; replaced in each GameStart.
    /// </summary>
    private GameObject _curRoler;
    /// <summary>
    /// Cover scene instance from Cover; destroyed when play starts or a new cover is built.
    /// </summary>
    private GameObject _curCover;
    /// <summary>
    /// Cover character under the cover's Roler child; replaced by ChangeRoler.
    /// </summary>
    private GameObject _coverRoler;

    /// <summary>
    /// Sound played on each jump; switched to Jump_Super during super and back to _defJumpSound
    /// afterwards.
    /// </summary>
    private string _curJumpSound;
    private string _defJumpSound;
    private string[] _curThemeMusic;

    /// <summary>
    /// Camera position at the start of each run, before it tweens down to y 20.
    /// </summary>
    private Vector3 CaramInitPos = new Vector3(64,270,0);

    /// <summary>
    /// Per-character shadow width multiplier; 24 entries, matching the rows of JumpSoundParam and
    /// RolerUnlockParam, so curRoler has to stay below 24.
    /// </summary>
    private float[] ShadowSizeParam = new float[] { 1.29f,1,1,1.19f,1,1,1,1,1.1f,1,1,1,1,1,1.2f,1.4f,1,0.9f,1,1,1,1,1,0.8f};
    private string[] JumpSoundParam = new string[] {"Jump","Jump_Man","Jump_Franconia","Jump","Jump_Man","Jump_Vampire","Jump_Man",
    "Jump_Man","Jump","Jump","Jump_Man","Jump_Man","Jump","Jump_Man","Jump_Ghost","Jump_Franconia","Jump","Jump","Jump_Man","Jump","Jump_Man","Jump","Jump_Ho","Jump"};
    /// <summary>
    /// Theme music indexed by gameParam.curSenceIndex: scene 0 gets a two-track list and scene 1
    /// one track; only indices 0 and 1 exist.
    /// </summary>
    private string[][] ThemeMusicParam = new string[][]{new string[] { "BGM_Hallow_Intro", "BGM_Hallow" }, new string[] { "V2_BGM"} };

    /// <summary>
    /// One row per character: a rule letter, then for every letter but A a threshold as text that
    /// CheckRolerUnlock reads with int.Parse.
    /// </summary>
    private string[][] RolerUnlockParam = new string[][]
    {
        new string[]{"A"},//奶油薄饼
        new string[]{"B","20"},//棕色熊熊
        new string[]{"B","50"},//白色小狗
        new string[]{"C","50"},//绿头小鸭
        new string[]{"B","80"},//胖胖小鸡
        new string[]{"D","5"},//豆包女士
        new string[]{"B","100"},//橙色兔子
        new string[]{"B","100"},//薄荷猫
        new string[]{"B","150"},//牛油果
        new string[]{"B","150"},//紫薯
        new string[]{"C","100"},//蓝色猪猪
        new string[]{"B","200"},//红色甜甜圈
        new string[]{"C","200"},//橙色小猫
        new string[]{"B","200"},//章鱼精
        new string[]{"B","300"},//穿西裤的季老头
        new string[]{"B","500"},//花生膜法师
        new string[]{"B","150"},//小兔嘟嘟
        new string[]{"B","300"},//JOJO
        new string[]{"B","250"},//Momo
        new string[]{"B","200"},//JOJOV3
        new string[]{"B","300"},//MomoV3
        new string[]{"B","300"},//W
        new string[]{"B","800"},//ki机器人
        new string[]{"C","300"}//青蛙
    };

    /// <summary>
    /// Order matters: the shadow material is taken before LateUpdate can use it, loadData runs
    /// before any gameParam read, CheckRolerUnlock runs before Cover checks RolerConfig, and Cover
    /// runs last.
    /// </summary>
    void Awake()
    {
        // The 60 fps target is also what makes the frame-based super timer in Update last
        // SuperTimeMax seconds.
        Application.targetFrameRate = 60;
        get = this;
        _tempShadowMaterial = Shadow.GetComponent<MeshRenderer>().material;
        _tempShadowColor = Shadow.GetComponent<MeshRenderer>().material.color;
        // Loads gameParam; everything after this line in Awake reads it.
        GameDataManager.Instance.loadData();

        #region 控制器初始化

        // Ads start only when isShowAds is set; Google, Amazon and Taptap start the exit
        // controller, Ios opens the game server instead, and PC starts nothing.
        switch (curVersionType)
        {
            case VersionType.Google:
                ExitController.Instance.init();
				if (GameDataManager.gameParam.isShowAds){
					AdServerManager.Instance.init();
				}
                BillingServerManager.Instance.init();
                break;
            case VersionType.Amazon:
                ExitController.Instance.init();
                if (GameDataManager.gameParam.isShowAds) {
                    AdServerManager.Instance.init();
                }
                break;
            case VersionType.Ios:
                GameServerManager.Instance.OpenServer();
                if (GameDataManager.gameParam.isShowAds)
                {
                    AdServerManager.Instance.init();
                }
                BillingServerManager.Instance.init();
                break;
            case VersionType.Taptap:
                ExitController.Instance.init();
				if (GameDataManager.gameParam.isShowAds){
					AdServerManager.Instance.init();
				}
                break;
            case VersionType.PC:
                break;

        }
        #endregion
        // Run before Cover so a character unlocked since the last save is already marked '1' when
        // Cover checks the saved choice.
        CheckRolerUnlock();

        Cover();
    }




    public bool IsStart{
        get { return _isStart; }
    }
    public bool IsFly
    {
        get { return _isFly; }
    }
    /// <summary>
    /// Also written from outside this class through the setter, in addition to JumpTo and
    /// super_End.
    /// </summary>
    public bool IsSuper
    {
        get { return _isSuper; }
        set { _isSuper = value; }
    }
    public bool IsBell
    {
        get { return _isBell; }
    }
    public bool IsSantaCome
    {
        get { return _isSantaCome; }
    }

    public int CurState
    {
        get { return _curState; }
    }

    /// <summary>
    /// Returns the array itself rather than a copy, so a caller that writes into it changes the
    /// unlock rules used here.
    /// </summary>
    public string[][] AllUnlockParam
    {
        get { return RolerUnlockParam; }
    }
    

    /// <summary>
    /// isFirst true is the startup intro with a camera fly-in; false rebuilds the cover after a run
    /// or for select, and isInSelect puts the state to 3 and skips the idle hop.
    /// </summary>
    private void Cover(bool isFirst = true, bool isInSelect = false) {
        _curState = 0;
        LMain.transform.rotation = Quaternion.Euler(new Vector3(45,15,0));
        if (isInSelect) {
            _curState = 3;
        }
        _isStart = false;
        // Any earlier cover and cover character are destroyed first so only one cover exists.
        if (_curCover) {
            Destroy(_curCover);
        }
        if (_coverRoler) {
            Destroy(_coverRoler);
        }
        Snow.SetActive(true);
        // In scene 1 the snow is moved back to the origin; in a run LateUpdate makes it follow the
        // camera.
        if (GameDataManager.gameParam.curSenceIndex == 1)
        {
            Snow.transform.localPosition = Vector3.zero;
        }
        // With music off, the same track is still started, with 0, 0 in place of 0.5 and 4.
        if (GameDataManager.gameParam.isMusic) {
            AudioController.Instance.BGMPlay("V2_FM", 0.5f, 4);
        }
        else
        {
            AudioController.Instance.BGMPlay("V2_FM", 0, 0);
        }
        


        if (isFirst) {
            // If the saved character is not marked '1', the choice falls back to index 0, whose
            // rule A unlocks it in CheckRolerUnlock.
            if(GameDataManager.gameParam.RolerConfig[GameDataManager.gameParam.curRoler]!='1')
            {
                GameDataManager.gameParam.curRoler = 0;
            }
            _defJumpSound = _curJumpSound = JumpSoundParam[GameDataManager.gameParam.curRoler];

            MCamera.transform.localPosition = new Vector3(64, 120, 0);
            MCamera.transform.rotation=Quaternion.Euler(new Vector3(0,60,0));

            MCamera.orthographicSize = 51.5f;
            // The two moves do not overlap: the 2 s drop runs first, and the 1.5 s move starts at
            // 3 s, after the first has finished.
            MCamera.transform.DOMove(new Vector3(64, 51.8f, 0), 2).SetEase(Ease.OutSine);
            MCamera.transform.DOMove(new Vector3(64, 20, 0), 1.5f).SetDelay(3);
            MCamera.transform.DORotate(new Vector3(45, 45,0), 1.5f).SetDelay(3);

        }

        // Must come before ChangeRoler, which parents the cover character under this cover's Roler
        // child.
        _curCover = Instantiate(CoverPref, Vector3.zero, Quaternion.identity, transform);
        ChangeRoler();
        GamePanel.SetActive(false);
        if (isFirst) {
            // The zoom starts after 3 s and lasts 1.5 s, so the cover panel appears and input
            // opens 4.5 s after startup.
            MCamera.DOOrthoSize(72, 1.5f).SetDelay(3).OnComplete(delegate () {
                UIManager.Instance.pushPanel(UIPanelType.CoverPanel);
                _isStart = true;

                
                // The tip starts at grey 0.65 with zero alpha and fades to full over 0.4 s.
                _curCover.transform.Find("Tip").Find("C").GetComponent<MeshRenderer>().material.color = new Color(0.65f, 0.65f, 0.65f,0);
                _curCover.transform.Find("Tip").Find("C").GetComponent<MeshRenderer>().material.DOFade(1, 0.4f);
                _curCover.transform.Find("Tip").gameObject.SetActive(true);

                // Infinite yoyo pulse of the tip's Z scale to 1.1 and back, 0.5 s each way.
                _curCover.transform.Find("Tip").transform.DOScaleZ(1.1f, 0.5f).SetLoops(-1,LoopType.Yoyo);

                // Kills any running tween on the cover character so two hop loops never stack.
                _coverRoler.transform.DOKill();

                // Idle hop in place, 7 high, taking 0.3 * JumpSpeed (0.105 s by default), looped
                // forever after a delay of 1 or 2 s; Random.Range with ints excludes the upper
                // bound 3. Each finished hop plays the jump sound and kills the loop once the
                // state has left 0.
                _coverRoler.transform.DOJump(_coverRoler.transform.position, 7, 1, JumpSpeed * 0.3f).SetDelay(UnityEngine.Random.Range(1, 3)).SetLoops(-1).OnStepComplete(delegate ()
                   {
                       if (GameDataManager.gameParam.isSound)
                       {

                           AudioController.Instance.SoundPlay(_curJumpSound, 0.6f, 1, 0);

                       }
                       if (CurState != 0)
                       {
                           _coverRoler.transform.DOKill();
                       }
                   });
            });
        }
        else {
            if (isInSelect) {
                // In select the camera comes down from y 120, otherwise from below at y -180;
                // either way it then tweens to y 20 over 1.2 s.
                MCamera.transform.localPosition = new Vector3(64, 120, 0);
            }
            else {
                MCamera.transform.localPosition = new Vector3(64, -180, 0);
            }
           
            _curCover.transform.position = Vector3.zero;
            _defJumpSound = _curJumpSound = JumpSoundParam[GameDataManager.gameParam.curRoler];
            MCamera.transform.DOMoveY(20, 1.2f).OnComplete(delegate ()
               {
                   // In select mode no idle hop starts and _isStart stays false, but the tip and
                   // cover panel are still shown.
                   if (!isInSelect)
                   {
                       _coverRoler.transform.DOKill();

                       _coverRoler.transform.DOJump(_coverRoler.transform.position, 7, 1, JumpSpeed * 0.3f).SetDelay(UnityEngine.Random.Range(1, 3)).SetLoops(-1).OnStepComplete(delegate ()
                       {
                           if (GameDataManager.gameParam.isSound)
                           {

                               AudioController.Instance.SoundPlay(_curJumpSound, 0.6f, 1, 0);

                           }
                           if (CurState != 0)
                           {
                               _coverRoler.transform.DOKill();
                           }
                       });
                       _isStart = true;
                   }
                   

                
                   _curCover.transform.Find("Tip").Find("C").GetComponent<MeshRenderer>().material.color = new Color(0.65f, 0.65f, 0.65f, 0);
                   _curCover.transform.Find("Tip").Find("C").GetComponent<MeshRenderer>().material.DOFade(1, 0.4f);
                   _curCover.transform.Find("Tip").gameObject.SetActive(true);
                   _curCover.transform.Find("Tip").transform.DOScaleZ(1.1f, 0.5f).SetLoops(-1, LoopType.Yoyo);
                   UIManager.Instance.pushPanel(UIPanelType.CoverPanel);
               });
        }
    }

    void Update()
    {
        // Only state 1 does anything; the cover and select states are run from tweens and UI
        // calls.
        switch (_curState)
        {
            case 0:
                break;
            case 1:

                // Input is ignored until the start landing, and again after a fall, and while
                // flying or bouncing back from a trap.
                if (!_isStart)
                {

                    return;
                }
                if (_isFly || _isBack)
                {
                    return;
                }

                if (_isSuper)
                {

                    // Counts one per frame while at or above zero; the -1 and -2 values set by
                    // super_Begin and super_End skip this.
                    if (_curSuperTime >= 0)
                    {
                        _curSuperTime ++;
                    }

                    // With the default 18 s the counter reaches 1081 after 1081 frames, passes
                    // 1080 and ends super; super_End sets -2, so this fires once.
                    if (_curSuperTime > SuperTimeMax * 60)
                    {
                        super_End();
                    }


                }

                if (Input.GetMouseButton(0))
                {
                    // Only the press frame jumps; _isDown stays set until the button is released.
                    if (!_isDown)
                    {
                        _isDown = true;
                        switch (GameDataManager.gameParam.joystickType)
                        {
                            case 0:
                                // By screen position: the right quarter jumps R, the left quarter jumps
                                // L, and the middle half jumps W. Only joystick type 0 is read
                                // here; the other types reach JumpTo through ButtonJump.
                                if (Input.mousePosition.x >= Screen.width * 0.75f)
                                {
                                    JumpTo("R");
                                }
                                else if (Input.mousePosition.x <= Screen.width * 0.25f)
                                {
                                    JumpTo("L");
                                }
                                else
                                {
                                    JumpTo("W");
                                }
                                break;

                        }
                    }


                }
                else
                {
                    _isDown = false;
                }

                // Keys bypass the _isDown edge check: a or Left jumps L, d or Right jumps R, s or
                // Down jumps W, one JumpTo per key press.
                if (Input.GetKeyDown("a"))
                {
                    JumpTo("L");
                }
                if (Input.GetKeyDown("d"))
                {
                    JumpTo("R");
                }
                if (Input.GetKeyDown("s"))
                {
                    JumpTo("W");
                }

                if (Input.GetKeyDown("left"))
                {
                    JumpTo("L");
                }
                if (Input.GetKeyDown("right"))
                {
                    JumpTo("R");
                }
                if (Input.GetKeyDown("down"))
                {
                    JumpTo("W");
                }

                break;
        }


    }
    /// <summary>
    /// Runs after every Update of the frame, so it reads positions the frame has already moved.
    /// </summary>
    void LateUpdate() {
        if (_curState == 0 && _coverRoler!=null) {
            // Skips the cover shadow once the cover character has fallen below local y -1.5, which
            // happens as it jumps off in Click_COVER_PLAY.
            if (_coverRoler.transform.localPosition.y < -1.5f) {
                return;
            }
            TargetPos = _coverRoler.transform.position;
            TargetPos.y = 0;
            Shadow.transform.position = TargetPos;
            TargetPos.y = 1;
            float _p = getShadowP_Cover();
            TargetPos.x = TargetPos.z = _p * ShadowSizeParam[GameDataManager.gameParam.curRoler];
            // The cover character sits under a scaled parent, so the shadow scale is multiplied by
            // that parent's X scale.
            Shadow.transform.localScale = TargetPos * _coverRoler.transform.parent.transform.localScale.x;
            // Alpha grows with the square of the size factor; at y 0 with scale 1 the factor is
            // 0.8, giving 0.64 * 0.588 - 0.1, about 0.28.
            _tempShadowColor.a = _p * _p * ShoadowAlpha - 0.1f;
            _tempShadowMaterial.color = _tempShadowColor;
        }


        if (_curState == 1)
        {
            if (_isStart)
            {
                //摄像机
                TargetPos = MCamera.transform.position;
                TargetPos.x = RolerContent.transform.position.x + FlowXdis;
                // Eases the camera toward the character's x plus 4 at a rate of 4 * deltaTime,
                // about 0.067 of the gap per frame at 60 fps, and leaves y and z alone.
                MCamera.transform.position = Vector3.Lerp(MCamera.transform.position, TargetPos, 4 * Time.deltaTime);
                if (GameDataManager.gameParam.curSenceIndex == 1)
                {
                    Snow.transform.localPosition = MCamera.transform.position;
                }

                //Shadow
                TargetPos = RolerContent.transform.position;
                TargetPos.y = 0;
                Shadow.transform.position = TargetPos;
                TargetPos.y = 1;
                float _p = getShadowP();
                TargetPos.x = TargetPos.z = _p * ShadowSizeParam[GameDataManager.gameParam.curRoler];
                Shadow.transform.localScale = TargetPos;
                _tempShadowColor.a = _p * _p * ShoadowAlpha-0.1f;
                _tempShadowMaterial.color = _tempShadowColor;



            }
            else
            {
                //Shadow
                TargetPos = RolerContent.transform.position;
                TargetPos.y = 0;
                Shadow.transform.position = TargetPos;
                if (RolerContent.transform.position.y >= 0)
                {                   
                    TargetPos.y = 1;
                    float _p = getShadowP();
                    TargetPos.x = TargetPos.z = _p* ShadowSizeParam[GameDataManager.gameParam.curRoler];
                    Shadow.transform.localScale = TargetPos;
                    _tempShadowColor.a = _p  * ShoadowAlpha-0.1f;
                    _tempShadowMaterial.color = _tempShadowColor;
                }
                else
                {
                    // Once the character drops below 0, the shadow is hidden a single time; the
                    // alpha check stops it being reset every frame.
                    if (_tempShadowColor.a > 0) {
                        TargetPos.y = 1;
                        TargetPos.x = TargetPos.z = 0;
                        Shadow.transform.localScale = TargetPos;
                        _tempShadowColor.a = 0;
                        _tempShadowMaterial.color = _tempShadowColor;
                    }
                }
            }




        }
    }

    /// <summary>
    /// Size factor from height: (80 - 1.5 * y) / 80 times 0.8 times the character's X scale. At y
    /// 20 and scale 1 that is 50 / 80 * 0.8 = 0.5; at y 53.3 and above it is 0, and below -0.1 or
    /// with no character it is 0.
    /// </summary>
    float getShadowP()
    {
        if (_curRoler == null)
        {
            return 0;
        }
        if (RolerContent.transform.position.y <= -0.1f)
        {
            return 0;
        }
        float _p = 80 - RolerContent.transform.position.y * 1.5f;
        if (_p < 0)
        {
            _p = 0;
        }
        else
        {
            _p /= 80;
            _p *= _curRoler.transform.localScale.x * 0.8f;
        }
        return _p;
    }

    /// <summary>
    /// Same height formula as getShadowP, applied to the cover character's world height and scale.
    /// </summary>
    float getShadowP_Cover()
    {
        if (_coverRoler == null)
        {
            return 0;
        }
        if (_coverRoler.transform.position.y <= -0.1f)
        {
            return 0;
        }
        float _p = 80 - _coverRoler.transform.position.y * 1.5f;
        if (_p < 0)
        {
            _p = 0;
        }
        else
        {
            _p /= 80;
            _p *= _coverRoler.transform.localScale.x * 0.8f;
        }
        return _p;
    }

    /// <summary>
    /// Starts a run: resets run state, kills every tween, rebuilds scene extras and the character,
    /// then drops the character onto the start cell, and input opens only when that drop completes.
    /// </summary>
    public void GameStart()
    {
        _isStart= false;
        _curState = 1;

        // Counts games played; CheckAchievements reads it for the 100games goal.
        GameDataManager.gameParam.resetTime+=1;

        _curSugerCount = 0;
        _curSuperTime = 0;
        _isSuper = false;
        _isBell = false;
        _isSantaCome = false;

        // Kills every DOTween tween, including cover, tip and Santa tweens, so it has to come
        // before any tween this method creates.
        DOTween.KillAll();
        ROLE_SP.SetActive(false);
        LMain.transform.rotation = Quaternion.Euler(new Vector3(45, -36, 0));

        Snow.transform.localPosition = Vector3.zero;
        // Scene 0 removes the Santa object; scene 1 creates it once and keeps it hidden until
        // bell_Begin.
        if (GameDataManager.gameParam.curSenceIndex == 0)
        {
            Snow.SetActive(false);
            if (CurSanta != null)
            {
                Destroy(CurSanta);
            }
            CurSanta = null;
        }
        if (GameDataManager.gameParam.curSenceIndex == 1)
        {
            Snow.SetActive(true);
            Snow.transform.GetComponent<ParticleSystem>().Play();
            if (CurSanta == null)
            {
                CurSanta = Instantiate(VFX_Santa, new Vector3(-20, 55, 270), Quaternion.identity, V2Countent.transform);
            }
            CurSanta.SetActive(false);
        }

        RolerContent.transform.localScale = Vector3.one;
        // MapManager builds the map and gives the start cell position before the character is
        // spawned there.
        RolerContent.transform.position = MapManager.get.InitAndGetBeginPos();
        RolerContent.transform.localRotation = Quaternion.identity;
        if (_curRoler)
        {
            Destroy(_curRoler);
            _curRoler = null;
        }
        _curRoler = Instantiate(RolerList[GameDataManager.gameParam.curRoler], RolerContent.transform.position, Quaternion.identity, RolerContent.transform);
        // The prefab needs a child named R with a MeshRenderer; its material alpha starts at 0 and
        // fades in over JumpSpeed below.
        _tempRolerMaterial = _curRoler.transform.Find("R").GetComponent<MeshRenderer>().material;

        Color _tc = _tempRolerMaterial.color;
        _tc.a = 0;
        _tempRolerMaterial.color = _tc;


        // Shadow starts at full per-character size and full base alpha for the drop.
        Shadow.transform.localScale = new Vector3(ShadowSizeParam[GameDataManager.gameParam.curRoler], 1, ShadowSizeParam[GameDataManager.gameParam.curRoler]);
        _tempShadowColor.a = ShoadowAlpha;
        _tempShadowMaterial.color = _tempShadowColor;

        _defJumpSound = _curJumpSound = JumpSoundParam[GameDataManager.gameParam.curRoler];
        // Only scene indices 0 and 1 have music, so curSenceIndex must be one of them here.
        _curThemeMusic = ThemeMusicParam[GameDataManager.gameParam.curSenceIndex];
        if (GameDataManager.gameParam.isMusic) {
            AudioController.Instance.BGMPlay(_curThemeMusic, 0.5f, 2,2, 0, 0);
        }
        else {
            AudioController.Instance.BGMPlay(_curThemeMusic, 0, 0, 2,0,0);
        }



        // Camera zooms from 40 to 72 and falls from y 270 to 20 over JumpSpeed * 2, the same 0.7 s
        // the character takes to fall 300 units onto the start cell.
        MCamera.orthographicSize = 40;
        MCamera.DOOrthoSize(72, JumpSpeed * 2);
        MCamera.transform.position = CaramInitPos;
        MCamera.transform.DOMoveY(20, JumpSpeed * 2);
        _tempRolerMaterial.DOFade(1,JumpSpeed);
        Vector3 T = RolerContent.transform.position;
        T.y += 300;
        RolerContent.transform.position = T;
        // Squash starts at 1.95 * JumpSpeed, about 0.68 s, just before the 0.7 s landing; the
        // landing callback then restores RoleSize_Def after 0.16 s.
        _curRoler.transform.DOScaleY(0.8f, 0.15f).SetDelay(JumpSpeed * 1.95f);
        _curRoler.transform.DOScaleX(1.2f, 0.16f).SetDelay(JumpSpeed * 1.95f);
        _curRoler.transform.DOScaleZ(1.2f, 0.16f).SetDelay(JumpSpeed * 1.95f);
        RolerContent.transform.DOMoveY(0, JumpSpeed * 2).OnComplete(delegate ()
        {
            if (GameDataManager.gameParam.isSound)
            {
                AudioController.Instance.SoundPlay(_curJumpSound, 0.8f, 0.8f, 0);
            }
            _curRoler.transform.DOScale(RoleSize_Def, 0.19f).SetDelay(0.16f);
            _isDown = false;
            _isFly = false;
            _isRun = false;
            _isStart = true;
            // Guided tips only for the first game of this instance; later games get the static
            // tips.
            if (_isFrist)
            {
                _isFrist = false;
                ShowTips_Guid();
            }
            else
            {
                ShowTips_Static();
            }
        });
    }


    private int _curPlayMode = 0;

    private GameObject CurSanta = null;
    private Sequence _santaS;

    /// <summary>
    /// Starts the Santa flyby: Santa swings in a loop, flies along Z, is placed at a new spot,
    /// rises, bobs six times and leaves along X, and bell_End runs when the whole sequence ends.
    /// </summary>
    private void bell_Begin() {
        _isSantaCome = false;
        _isBell = true;
        // Kills any running flyby sequence and Santa tweens so a new bell does not stack loops.
        if (_santaS != null)
        {
            _santaS.Kill();
        }
        CurSanta.transform.DOKill();
        CurSanta.transform.localPosition = new Vector3(-20,60,270);
        CurSanta.transform.rotation= Quaternion.Euler(new Vector3(0, 0, -20));
        CurSanta.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
        CurSanta.SetActive(true);

        // Infinite rock between -20 and 20 degrees on Z, 0.7 s each way.
        CurSanta.transform.DORotate(new Vector3(0, 0, 20), 0.7f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);

        _santaS = DOTween.Sequence();
        _santaS.Pause();

        // After the Z pass Santa's tweens are killed, including the rock loop, and it is moved to
        // a fixed perch with a new rotation and scale.
        _santaS.Append(CurSanta.transform.DOLocalMoveZ(-290, 2.5f).SetEase(Ease.Linear).SetDelay(0.6f).OnComplete(delegate ()
           {
               CurSanta.transform.DOKill();
               CurSanta.SetActive(false);
               CurSanta.transform.rotation = Quaternion.Euler(new Vector3(0, -90, 0));
               CurSanta.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
               CurSanta.transform.localPosition = new Vector3(75.5f, 140, -67.5f);
               CurSanta.SetActive(true);
           }));
        // At 2.05 s into the sequence, during the Z pass, IsSantaCome turns true.
        _santaS.InsertCallback(2.05f, delegate ()
        {
            _isSantaCome = true;
        });
        _santaS.Append(CurSanta.transform.DOLocalMoveY(75, 1f).SetEase(Ease.OutBack).SetDelay(0.2f));
        // Six yoyo loops of 0.6 s bob Santa between 75 and 67.
        _santaS.Append(CurSanta.transform.DOLocalMoveY(67, 0.6f).SetEase(Ease.InOutSine).SetLoops(6, LoopType.Yoyo));
        _santaS.Append(CurSanta.transform.DOLocalMoveX(250, 1).OnComplete(delegate ()
        {
            CurSanta.SetActive(false);
        }));
        _santaS.AppendCallback(bell_End);
        _santaS.Play();
    }

    private void bell_End() {
        _isBell = false;
        _isSantaCome = false;
    }

    /// <summary>
    /// Does nothing unless a bell is running; it clears both flags itself because the killed
    /// sequence never reaches bell_End.
    /// </summary>
    private void StopBell() {
        if (!_isBell) {
            return;
        }
        _isSantaCome = false;
        _isBell = false;
        // If Santa is visible it is sent up to y 220 over 0.7 s instead of being hidden at once.
        if (_santaS != null && CurSanta.activeSelf)
        {
            _santaS.Kill();
            CurSanta.transform.DOKill();
            CurSanta.transform.DOLocalMoveY(220, 0.7f).SetEase(Ease.InBack);
        }
    }


    /// <summary>
    /// Flies the character past the number of cubes MapManager.FlyReady returns: the target x moves
    /// ahead by that count times CubeSize, with an arc 55 high taking count * 0.12 s, e.g. 10 cubes
    /// take 1.2 s.
    /// </summary>
    void fly_Begin(Vector4 nextP)
    {
        float _count=MapManager.get.FlyReady();
        nextP.x += _count * MapManager.get.CubeSize;
        float beginX = RolerContent.transform.position.x;
        bool isDown = false;
        ROLE_SP.SetActive(true);
        RolerContent.transform.DOJump(nextP, 55, 1, _count * 0.12f).SetEase(Ease.OutQuad).OnUpdate(delegate ()
         {
             if (!isDown)
             {
                 // Each time the character passes one more CubeSize on x, MapManager.FlyUpdate is
                 // called once and the reference x advances by one cube.
                 if (RolerContent.transform.position.x - beginX >= MapManager.get.CubeSize)
                 {
                     MapManager.get.FlyUpdate();
                     beginX += MapManager.get.CubeSize;
                 }
                 // When one cube or less is left, a last FlyUpdate runs and the flight ends; the
                 // local isDown stops further calls for the rest of the arc.
                 if (nextP.x - beginX <= MapManager.get.CubeSize)
                 {
                     MapManager.get.FlyUpdate();
                     isDown = true;
                     fly_End();
                 }
             }

         });
    }
    /// <summary>
    /// Clears _isFly while the arc still has up to one cube to go, so input opens just before
    /// landing.
    /// </summary>
    void fly_End()
    {
        _isFly = false;
        Instantiate(VFX_SP, RolerContent.transform.position, Quaternion.identity, transform);
        ROLE_SP.SetActive(false);
    }

    /// <summary>
    /// Grows the character to RoleSize_Super over 0.8 s after a 0.4 s delay; the jump sound changes
    /// when the grow starts, and the frame counter restarts from 0 only if it still holds -1 when
    /// growth ends, so a super_End in between is not undone.
    /// </summary>
    void super_Begin()
    {
        _curSuperTime = -1f;
        _curRoler.transform.DOScale(RoleSize_Super, 0.8f).SetDelay(0.4f).SetEase(Ease.OutElastic).OnStart(delegate ()
        {
            _curJumpSound = "Jump_Super";
        }).OnComplete(delegate ()
        {
            if (_curSuperTime == -1f)
            {
                _curSuperTime = 0;
            }
        });

    }
    /// <summary>
    /// Shrinks the character back over 0.8 s; _isSuper and the jump sound are reset only if the
    /// counter still holds -2, so a new super_Begin during the shrink keeps super on.
    /// </summary>
    void super_End()
    {
        _curSuperTime = -2f;
        _curRoler.transform.DOScale(RoleSize_Def, 0.8f).OnComplete(delegate ()
        {
            if (_curSuperTime == -2f)
            {
                _isSuper = false;
                _curSuperTime = 0;
                _curJumpSound = _defJumpSound;

            }
        });

    }

    /// <summary>
    /// Fades the game panel in, hides all four guide groups, then shows the one for joystickType
    /// and pulses its left, centre and right parts in turn after a 0.8 s delay: four 0.5 s fades
    /// each, about 6 s per cycle, repeated forever until HideTips kills it.
    /// </summary>
    void ShowTips_Guid()
    {
        GamePanel.transform.GetComponent<CanvasGroup>().alpha = 0;
        GamePanel.SetActive(true);
        GamePanel.transform.GetComponent<CanvasGroup>().DOFade(1, 0.5f).SetDelay(0.2f);

        
        TipPanel.transform.Find("Joy_A").gameObject.SetActive(false);
        TipPanel.transform.Find("Joy_B").gameObject.SetActive(false);
        TipPanel.transform.Find("Joy_C").gameObject.SetActive(false);
        TipPanel.transform.Find("Joy_D").gameObject.SetActive(false);

        switch (GameDataManager.gameParam.joystickType)
        {
            case 0:

                // Joystick 0 uses Images for all three parts; they start clear and only the pulse
                // makes them show.
                TipPanel.transform.Find("Joy_A").Find("Left").transform.GetComponent<Image>().color = Color.clear;
                TipPanel.transform.Find("Joy_A").Find("Center").transform.GetComponent<Image>().color = Color.clear;
                TipPanel.transform.Find("Joy_A").Find("Right").transform.GetComponent<Image>().color = Color.clear;

                TipPanel.transform.Find("Joy_A").gameObject.SetActive(true);

                if (_S == null)
                {
                    _S = DOTween.Sequence();
                }
                else
                {
                    _S.Kill();
                }


                _S.Pause();
                _S.SetDelay(0.8f);
                _S.Append(TipPanel.transform.Find("Joy_A").Find("Left").transform.GetComponent<Image>().DOFade(0.3f, 0.5f).SetLoops(4, LoopType.Yoyo).SetEase(Ease.Linear));
                _S.Append(TipPanel.transform.Find("Joy_A").Find("Center").transform.GetComponent<Image>().DOFade(0.3f, 0.5f).SetLoops(4, LoopType.Yoyo).SetEase(Ease.Linear));
                _S.Append(TipPanel.transform.Find("Joy_A").Find("Right").transform.GetComponent<Image>().DOFade(0.3f, 0.5f).SetLoops(4, LoopType.Yoyo).SetEase(Ease.Linear));
                _S.SetLoops(-1);
                _S.Play();
                break;

            case 1:

                // Joystick 1 fades CanvasGroups for its sides but an Image for its centre.
                TipPanel.transform.Find("Joy_B").gameObject.SetActive(true);
                TipPanel.transform.Find("Joy_B").Find("Center").transform.GetComponent<Image>().color = Color.clear;
                TipPanel.transform.Find("Joy_B").Find("Left").GetComponent<CanvasGroup>().alpha = 1;
                TipPanel.transform.Find("Joy_B").Find("Right").GetComponent<CanvasGroup>().alpha = 1;


                if (_S == null)
                {
                    _S = DOTween.Sequence();
                }
                else
                {
                    _S.Kill();
                }


                _S.Pause();
                _S.SetDelay(0.8f);
                _S.Append(TipPanel.transform.Find("Joy_B").Find("Left").GetComponent<CanvasGroup>().DOFade(0.3f, 0.5f).SetLoops(4, LoopType.Yoyo).SetEase(Ease.Linear));
                _S.Append(TipPanel.transform.Find("Joy_B").Find("Center").transform.GetComponent<Image>().DOFade(0.3f, 0.5f).SetLoops(4, LoopType.Yoyo).SetEase(Ease.Linear));
                _S.Append(TipPanel.transform.Find("Joy_B").Find("Right").GetComponent<CanvasGroup>().DOFade(0.3f, 0.5f).SetLoops(4, LoopType.Yoyo).SetEase(Ease.Linear));
                _S.SetLoops(-1);
                _S.Play();
                break;
            case 2:

                TipPanel.transform.Find("Joy_C").gameObject.SetActive(true);
                TipPanel.transform.Find("Joy_C").Find("Center").GetComponent<CanvasGroup>().alpha = 1;
                TipPanel.transform.Find("Joy_C").Find("Left").transform.GetComponent<Image>().color = Color.clear;
                TipPanel.transform.Find("Joy_C").Find("Right").transform.GetComponent<Image>().color = Color.clear;


                if (_S == null)
                {
                    _S = DOTween.Sequence();
                }
                else
                {
                    _S.Kill();
                }


                _S.Pause();
                _S.SetDelay(0.8f);
                _S.Append(TipPanel.transform.Find("Joy_C").Find("Left").transform.GetComponent<Image>().DOFade(0.3f, 0.5f).SetLoops(4, LoopType.Yoyo).SetEase(Ease.Linear));
                _S.Append(TipPanel.transform.Find("Joy_C").Find("Center").GetComponent<CanvasGroup>().DOFade(0.3f, 0.5f).SetLoops(4, LoopType.Yoyo).SetEase(Ease.Linear));
                _S.Append(TipPanel.transform.Find("Joy_C").Find("Right").transform.GetComponent<Image>().DOFade(0.3f, 0.5f).SetLoops(4, LoopType.Yoyo).SetEase(Ease.Linear));
                _S.SetLoops(-1);
                _S.Play();
                break;
            case 3:

                TipPanel.transform.Find("Joy_D").gameObject.SetActive(true);
                TipPanel.transform.Find("Joy_D").Find("Center").GetComponent<CanvasGroup>().alpha = 1;
                TipPanel.transform.Find("Joy_D").Find("Left").transform.GetComponent<Image>().color = Color.clear;
                TipPanel.transform.Find("Joy_D").Find("Right").transform.GetComponent<Image>().color = Color.clear;


                if (_S == null)
                {
                    _S = DOTween.Sequence();
                }
                else
                {
                    _S.Kill();
                }


                _S.Pause();
                _S.SetDelay(0.8f);
                _S.Append(TipPanel.transform.Find("Joy_D").Find("Left").transform.GetComponent<Image>().DOFade(0.3f, 0.5f).SetLoops(4, LoopType.Yoyo).SetEase(Ease.Linear));
                _S.Append(TipPanel.transform.Find("Joy_D").Find("Center").GetComponent<CanvasGroup>().DOFade(0.3f, 0.5f).SetLoops(4, LoopType.Yoyo).SetEase(Ease.Linear));
                _S.Append(TipPanel.transform.Find("Joy_D").Find("Right").transform.GetComponent<Image>().DOFade(0.3f, 0.5f).SetLoops(4, LoopType.Yoyo).SetEase(Ease.Linear));
                _S.SetLoops(-1);
                _S.Play();

                break;
        }
        // Also shows MapManager's cube tip; HideTips hides it again.
        MapManager.get.ShowCubeTip();
    }

    /// <summary>
    /// Same guide setup as ShowTips_Guid without the pulse, and it switches back on the parts
    /// HideTips switched off in the previous run.
    /// </summary>
    void ShowTips_Static()
    {
        GamePanel.transform.GetComponent<CanvasGroup>().alpha = 0;
        GamePanel.SetActive(true);
        GamePanel.transform.GetComponent<CanvasGroup>().DOFade(1, 0.4f).SetDelay(0.2f);

        
        TipPanel.transform.Find("Joy_A").gameObject.SetActive(false);
        TipPanel.transform.Find("Joy_B").gameObject.SetActive(false);
        TipPanel.transform.Find("Joy_C").gameObject.SetActive(false);
        TipPanel.transform.Find("Joy_D").gameObject.SetActive(false);
        switch (GameDataManager.gameParam.joystickType)
        {
            case 0:

                TipPanel.transform.Find("Joy_A").Find("Left").transform.GetComponent<Image>().color = Color.clear;
                TipPanel.transform.Find("Joy_A").Find("Center").transform.GetComponent<Image>().color = Color.clear;
                TipPanel.transform.Find("Joy_A").Find("Right").transform.GetComponent<Image>().color = Color.clear;

                TipPanel.transform.Find("Joy_A").gameObject.SetActive(true);
                break;

            case 1:

                TipPanel.transform.Find("Joy_B").gameObject.SetActive(true);
                TipPanel.transform.Find("Joy_B").Find("Center").transform.GetComponent<Image>().color = Color.clear;
                TipPanel.transform.Find("Joy_B").Find("Center").gameObject.SetActive(true);
                TipPanel.transform.Find("Joy_B").Find("Left").GetComponent<CanvasGroup>().alpha = 1;
                TipPanel.transform.Find("Joy_B").Find("Right").GetComponent<CanvasGroup>().alpha = 1;

                break;
            case 2:

                TipPanel.transform.Find("Joy_C").gameObject.SetActive(true);
                TipPanel.transform.Find("Joy_C").Find("Center").GetComponent<CanvasGroup>().alpha = 1;
                TipPanel.transform.Find("Joy_C").Find("Left").transform.GetComponent<Image>().color = Color.clear;
                TipPanel.transform.Find("Joy_C").Find("Right").transform.GetComponent<Image>().color = Color.clear;

                TipPanel.transform.Find("Joy_C").Find("Left").gameObject.SetActive(true);
                TipPanel.transform.Find("Joy_C").Find("Right").gameObject.SetActive(true);
                break;
            case 3:

                TipPanel.transform.Find("Joy_D").gameObject.SetActive(true);
                TipPanel.transform.Find("Joy_D").Find("Center").GetComponent<CanvasGroup>().alpha = 1;
                TipPanel.transform.Find("Joy_D").Find("Left").transform.GetComponent<Image>().color = Color.clear;
                TipPanel.transform.Find("Joy_D").Find("Right").transform.GetComponent<Image>().color = Color.clear;

                TipPanel.transform.Find("Joy_D").Find("Left").gameObject.SetActive(true);
                TipPanel.transform.Find("Joy_D").Find("Right").gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Runs at the first jump of a run: kills the tip pulse and the cube tip, hides the whole guide
    /// for joystick 0, and for types 1 to 3 keeps the group shown but hides its centre (type 1) or
    /// its left and right (types 2 and 3).
    /// </summary>
    void HideTips()
    {
        MapManager.get.HideCubeTip();
        if (_S != null)
        {
            _S.Kill();
        }
        switch (GameDataManager.gameParam.joystickType)
        {
            case 0:


                TipPanel.transform.Find("Joy_A").gameObject.SetActive(false);

                break;

            case 1:
                TipPanel.transform.Find("Joy_B").gameObject.SetActive(true);
                TipPanel.transform.Find("Joy_B").Find("Center").gameObject.SetActive(false);
                TipPanel.transform.Find("Joy_B").Find("Left").GetComponent<CanvasGroup>().alpha = 1;
                TipPanel.transform.Find("Joy_B").Find("Right").GetComponent<CanvasGroup>().alpha = 1;

                break;
            case 2:
                TipPanel.transform.Find("Joy_C").gameObject.SetActive(true);
                TipPanel.transform.Find("Joy_C").Find("Center").GetComponent<CanvasGroup>().alpha = 1;
                TipPanel.transform.Find("Joy_C").Find("Left").transform.GetComponent<Image>().color = Color.clear;
                TipPanel.transform.Find("Joy_C").Find("Right").transform.GetComponent<Image>().color = Color.clear;

                TipPanel.transform.Find("Joy_C").Find("Left").gameObject.SetActive(false);
                TipPanel.transform.Find("Joy_C").Find("Right").gameObject.SetActive(false);
                break;
            case 3:
                TipPanel.transform.Find("Joy_D").gameObject.SetActive(true);
                TipPanel.transform.Find("Joy_D").Find("Center").GetComponent<CanvasGroup>().alpha = 1;
                TipPanel.transform.Find("Joy_D").Find("Left").transform.GetComponent<Image>().color = Color.clear;
                TipPanel.transform.Find("Joy_D").Find("Right").transform.GetComponent<Image>().color = Color.clear;

                TipPanel.transform.Find("Joy_D").Find("Left").gameObject.SetActive(false);
                TipPanel.transform.Find("Joy_D").Find("Right").gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Ends a run: the bell is stopped in scene 1, the candy count goes to addSuger, MapManager is
    /// told, the game panel fades out and the over panel is pushed after a 0.8 s delay.
    /// </summary>
    void Over() {
        if (GameDataManager.gameParam.curSenceIndex == 1)
        {
            StopBell();
        }

        GameDataManager.gameParam.addSuger = _curSugerCount;
        MapManager.get.Over();
        GamePanel.transform.GetComponent<CanvasGroup>().DOFade(0, 0.2f).OnComplete(delegate ()
        {
            GamePanel.SetActive(false);
        });

        // Restores the normal jump sound in case the run ended during super.
        _curJumpSound = _defJumpSound;

        if (GameDataManager.gameParam.isMusic) {
            // Music is stopped only when it is on; with music off it was started at zero volume in
            // GameStart.
            AudioController.Instance.BGMStop(2);
        }

        Sequence _Over = DOTween.Sequence();
        _Over.Pause();
        _Over.SetDelay(0.8f);
        _Over.AppendCallback(ShowOver);
        _Over.Play();

    }




    /// <summary>
    /// Handles one jump in direction R, L or W: isSp lets the forced jump after a trap pass the
    /// _isBack check. The map returns the target in xyz and the cell type in w, and each type
    /// chooses its own tween and side effects.
    /// </summary>
    void JumpTo(string RLW, bool isSp = false) {
        if (_isFly)
        {
            return;
        }
        if (!isSp)
        {
            if (_isBack)
            {
                return;
            }
        }
        if (!_isStart)
        {
            return;
        }
        // The first jump of a run hides the tips.
        if (!_isRun)
        {
            _isRun = true;

            HideTips();
        }
        if (GameDataManager.gameParam.isSound)
        {

            AudioController.Instance.SoundPlay(_curJumpSound, 0.6f, 1, 0);

        }

        // Any running jump on the container is killed, so a new jump starts from wherever the
        // character is mid-air.
        RolerContent.transform.DOKill();

        Vector4 nextP = MapManager.get.GoNextAndGetType(RLW);
        // The cell index is read right after the map advances, so the delayed callbacks below act
        // on this cell even if more jumps follow.
        int targetIndex = MapManager.get.CurIndex;
        int _type = Mathf.FloorToInt(nextP.w);

        bool isShake = false;
        // In super a type 2 trap is handled as type 3 with a shake: it is crushed and gives 2
        // candies.
        if (_isSuper)
        {
            if (_type == 2)
            {
                _type = 3;
                isShake = true;
            }
        }

        switch (_type)
        {
            case 0:
                if (!isSp)
                {
                    // Normal hop, 5 high or 10 in super, taking JumpSpeed; the forced trap jump
                    // arcs 15 high in 0.9 * JumpSpeed.
                    RolerContent.transform.DOJump(nextP, _isSuper ? 10 : 5f, 1, JumpSpeed);
                }
                else
                {
                    RolerContent.transform.DOJump(nextP, 15.0f, 1, JumpSpeed * 0.9f);
                }


                break;
            case 1:
                // Type 1 is a fall: input closes and Drop takes the character 80 units below the
                // cell, shifted by +20 x and +20 z for L, +15 x and -10 z for R, straight down for
                // W.
                _isStart = false;
                if (RLW == "L")
                {
                    nextP.y -= 80;
                    nextP.z += 20;
                    nextP.x += 20;
                    Drop(0, nextP);
                }

                else if (RLW == "R")
                {
                    nextP.y -= 80;
                    nextP.z -= 10;
                    nextP.x += 15;
                    Drop(0, nextP);
                }

                else
                {
                    nextP.y -= 80;
                    Drop(0, nextP);
                }


                break;
            case 2:
                // Type 2 hops onto the cell 3 units high in 0.9 * JumpSpeed (0.315 s), then forces
                // a W jump; _isBack clears at 1.2 * JumpSpeed (0.42 s), and the character shakes.
                _isBack = true;
                nextP.y += 3;
                Sequence _goBack = DOTween.Sequence();
                _goBack.Pause();

                _goBack.Append(RolerContent.transform.DOJump(nextP, 5f, 1, JumpSpeed * 0.9f));
                // The forced jump needs _isStart to be true, and the map decides its cell type
                // like any other jump.
                _goBack.AppendCallback(delegate () { JumpTo("W", true); });
                _goBack.InsertCallback(JumpSpeed * 1.2f, delegate () { _isBack = false; });
                _goBack.Append(_curRoler.transform.DOShakeScale(0.3f, 0.4f, 3, 90, true));
                _goBack.Play();
                MapManager.get.TrapEffect(targetIndex);
                break;
            case 3:
                // Type 3 is a candy cell; at 0.75 of the hop (0.2625 s by default) the cell is
                // cleared and candies are counted.
                RolerContent.transform.DOJump(nextP, _isSuper ? 10 : 5f, 1, JumpSpeed);
                Sequence _eatSugar_s1 = DOTween.Sequence();
                _eatSugar_s1.Pause();
                _eatSugar_s1.InsertCallback(JumpSpeed * 0.75f, delegate ()
                   {
                       MapManager.get.CubeClear(targetIndex);
                       if (isShake)
                       {
                           // A crushed trap gives 2 candies with the trap effect, removes the trap
                           // and shakes the camera.
                           EatSuger(nextP, 2, isShake);
                           MapManager.get.TrapDestory(targetIndex);
                           Shake();
                       }
                       else
                       {
                           // A plain candy gives 1, or 2 in super.
                           EatSuger(nextP, _isSuper ? 2 : 1);
                           MapManager.get.SugerEffect(targetIndex);
                       }
                   });
                _eatSugar_s1.Play();
                break;
            case 4:
                Sequence _eatSp_s1 = DOTween.Sequence();
                _eatSp_s1.Pause();
                // In scene 0 a type 4 cell starts a flight: _isFly blocks input at once, super is
                // ended, maxFly is counted, and fly_Begin starts from this cell when the hop
                // sequence completes.
                if (GameDataManager.gameParam.curSenceIndex == 0)
                {
                    _isFly = true;
                    super_End();

                    GameDataManager.gameParam.maxFly += 1;

                    _eatSp_s1.Append(RolerContent.transform.DOJump(nextP, _isSuper ? 10 : 5f, 1, JumpSpeed));
                    _eatSp_s1.InsertCallback(JumpSpeed * 0.75f, delegate ()
                       {
                           if (GameDataManager.gameParam.isSound)
                           {

                               AudioController.Instance.SoundPlay("VFX_Item", 0.8f, 1, 0.1f);

                           }
                           // Resets the rotation set by the direction switch at the end of this
                           // method, so the character flies facing forward.
                           _curRoler.transform.localRotation = Quaternion.identity;
                           MapManager.get.SPEffect(targetIndex, RolerContent.transform);
                       });
                    _eatSp_s1.OnComplete(delegate ()
                    {
                        fly_Begin(nextP);
                    });
                    _eatSp_s1.Play();
                }
                // In scene 1 a type 4 cell rings the bell: any flyby in progress is stopped,
                // maxBell is counted, and bell_Begin runs after the sequence's appended 0.4 s
                // interval.
                if (GameDataManager.gameParam.curSenceIndex == 1)
                {
                    StopBell();
                    GameDataManager.gameParam.maxBell += 1;
                    RolerContent.transform.DOJump(nextP, _isSuper ? 10 : 5f, 1, JumpSpeed);

                    _eatSp_s1.InsertCallback(JumpSpeed * 0.75f, delegate ()
                       {
                           if (GameDataManager.gameParam.isSound)
                           {

                               AudioController.Instance.SoundPlay("VFX_Item", 0.8f, 1, 0.1f);

                           }
                           MapManager.get.SPEffect(targetIndex, RolerContent.transform);
                       });
                    _eatSp_s1.AppendInterval(0.4f).OnComplete(delegate ()
                    {
                        bell_Begin();
                    });
                    _eatSp_s1.Play();
                }

                break;
            case 5:
                // _isSuper is set before the hop, so this hop is already 10 high; super_Begin runs
                // after the pickup callback, when the sequence ends.
                _isSuper = true;
                _curSuperTime = 0;

                // Counts super pickups for the giant achievement.
                GameDataManager.gameParam.maxBig += 1;

                RolerContent.transform.DOJump(nextP, _isSuper ? 10 : 5f, 1, JumpSpeed);
                Sequence _eatFood_s1 = DOTween.Sequence();
                _eatFood_s1.Pause();
                _eatFood_s1.InsertCallback(JumpSpeed * 0.75f, delegate ()
                   {
                       if (GameDataManager.gameParam.isSound)
                       {
                           AudioController.Instance.SoundPlay("VFX_Item", 0.7f, 1, 0);

                       }
                       MapManager.get.SPEffect(targetIndex, RolerContent.transform);
                   });
                _eatFood_s1.AppendCallback(super_Begin);
                _eatFood_s1.Play();
                break;
        }

        // W turns the character 180 degrees on Y; R and L face the default way.
        switch (RLW)
        {
            case "R":
                _curRoler.transform.localRotation = Quaternion.identity;
                break;
            case "L":
                _curRoler.transform.localRotation = Quaternion.identity;
                break;
            case "W":
                _curRoler.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
                break;
        }
    }

    /// <summary>
    /// Ends a run by falling: type 0 arcs 34 high over 2.4 * JumpSpeed (0.84 s) and fades the
    /// character from 0.385 s; type 1 drops straight to y -80 over 6 * JumpSpeed (2.1 s). Both call
    /// Over when the move ends; type 2 only closes input and kills the container's tweens.
    /// </summary>
    public void Drop(int type, Vector3 nextP) {
        _isStart = false;
        RolerContent.transform.DOKill();
        switch (type)
        {
            case 0:
                RolerContent.transform.DOJump(nextP, 34.0f, 1, JumpSpeed * 2.4f).OnComplete(Over);
                _tempRolerMaterial.DOFade(0, JumpSpeed).SetDelay(JumpSpeed * 1.1f);
                break;
            case 1:
                nextP.y = -80;
                RolerContent.transform.DOJump(nextP, 0.0f, 1, JumpSpeed * 6).OnComplete(Over);
                _tempRolerMaterial.DOFade(0, JumpSpeed * 1.5f).SetDelay(JumpSpeed * 1.2f);
                break;
            case 2:
                break;
        }
    }

    public void Shake() {
        // Shakes the main camera's rotation for 0.17 s with strength 1.5.
        MCamera.DOShakeRotation(0.17f, 1.5f);
    }

    /// <summary>
    /// Spawns the candy or trap effect at world point P, then reuses P as a local offset for count
    /// floating candy icons above the character, and adds count to the run total.
    /// </summary>
    public void EatSuger(Vector3 P, int count = 1, bool isTrap = false) {
        Instantiate(isTrap ? VFX_Trap : VFX_Suger, P, Quaternion.identity, transform);


        for (int i = 0; i < count; i++)
        {
            P = Vector3.zero;
            // _st is declared inside the loop, so each destroy callback removes its own icon.
            GameObject _st = Instantiate(SugerUI_Pref, RolerContent.transform);
            if (_isSuper)
            {
                // Icons float at 45 and are 1.25 times bigger in super, at 30 otherwise.
                P.y = 45;
                _st.transform.localScale = _st.transform.localScale* 1.25f;
            }
            else
            {
                P.y = 30;
            }

            _st.transform.localPosition = P;
            // Each icon starts 0.16 s after the previous one, fades in over 0.1 s, fades out from
            // 0.22 s and rises 11 units in 0.4 s before it is destroyed; with count 2 the second
            // icon goes at 0.56 s. The material needs a _TintColor property.
            _st.GetComponent<MeshRenderer>().material.DOFade(1, "_TintColor", 0.1f).SetDelay(i * 0.16f);
            _st.GetComponent<MeshRenderer>().material.DOFade(0, "_TintColor", 0.17f).SetDelay(0.22f + i * 0.16f);
            _st.transform.DOLocalMoveY(P.y + 11,0.4f).SetDelay(i * 0.16f).OnComplete(delegate ()
            {
                Destroy(_st);
            });
        }
        _curSugerCount += count;
    }


    public void ButtonJump(string RLW) {
        // UI entry point; every check is left to JumpTo.
        JumpTo(RLW);
    }


    /// <summary>
    /// Works only while the cover is live: the cover character jumps off 40 left and 80 down and
    /// fades, the cover slides up to y 250 over 2 s after a 0.7 s delay, and its completion
    /// destroys the cover, resets the camera and calls GameStart.
    /// </summary>
    public void Click_COVER_PLAY() {
        if (_isStart)
        {
            // Takes the jump sound from the current choice, which may have changed in select.
            _defJumpSound = _curJumpSound = JumpSoundParam[GameDataManager.gameParam.curRoler];
            if (GameDataManager.gameParam.isSound)
            {

                AudioController.Instance.SoundPlay(_curJumpSound, 0.7f, 1, 0);

            }
            AudioController.Instance.BGMStop(1);

            _coverRoler.transform.DOKill();

            Vector3 _targetP = _coverRoler.transform.position;
            _targetP.x -= 40;
            _targetP.y -= 80;
            _coverRoler.transform.DOJump(_targetP, 34.0f, 1, JumpSpeed * 2.4f);
            _coverRoler.transform.Find("R").GetComponent<MeshRenderer>().material.DOFade(0, JumpSpeed).SetDelay(JumpSpeed * 1.1f);
            _curCover.transform.DOMoveY(250, 2f).SetDelay(JumpSpeed*2).OnComplete(delegate ()
            {
                Destroy(_coverRoler);
                _coverRoler = null;
                Destroy(_curCover);
                _curCover = null;
                MCamera.orthographicSize = 72;
                MCamera.transform.rotation = Quaternion.Euler(new Vector3(45, 45, 0));
                GameStart();
            });


            // Snow stops here; GameStart turns it back on in scene 1.
            Snow.transform.GetComponent<ParticleSystem>().Stop();
            MapManager.get.ChangeColor(0.4f);

        }
        
    }

    public void Restart() {
        // In scene 1 the snow goes back to the origin before MapManager prepares the restart.
        if (GameDataManager.gameParam.curSenceIndex == 1)
        {
            Snow.transform.localPosition = Vector3.zero;
        }
        MapManager.get.RestartReady();
    }

    public void ShowCover()
    {
        // Rebuilds the cover without the startup intro, with the camera rising from below.
        Cover(false);
    }

    /// <summary>
    /// Clears the new-character flag and saves. State 3 makes the idle hop loop kill itself on its
    /// next hop; isCover true zooms and turns the camera from the live cover, false builds the
    /// cover directly in the select pose.
    /// </summary>
    public void ShowSelect(bool isCover = true) {
        GameDataManager.gameParam.hasNew = false;
        GameDataManager.Instance.writeData();
        _curState = 3;
        _isStart= false;
        if (isCover)
        {
            MCamera.DOOrthoSize(36, 0.7f).SetDelay(0.1f);
            MCamera.transform.DORotate(new Vector3(0, 90, 0), 0.7f).SetDelay(0.1f);
        }
        else {
            MCamera.orthographicSize = 36;
            MCamera.transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
            Cover(false, true);
        }
    }

    /// <summary>
    /// Zooms and turns the camera back over 1 s after a 0.2 s delay, then returns to state 0, opens
    /// input and restarts the idle hop loop.
    /// </summary>
    public void CloseSelect() {
        MCamera.DOOrthoSize(72, 1f).SetDelay(0.2f);
        MCamera.transform.DORotate(new Vector3(45, 45, 0), 1f).SetDelay(0.2f).OnComplete(delegate ()
          {
              _curState = 0;
              _isStart =true;
              _coverRoler.transform.DOKill();
              _coverRoler.transform.DOJump(_coverRoler.transform.position, 7, 1, JumpSpeed * 0.3f).SetDelay(UnityEngine.Random.Range(1, 3)).SetLoops(-1).OnStepComplete(delegate ()
                {
                    if (GameDataManager.gameParam.isSound)
                    {

                        AudioController.Instance.SoundPlay(_curJumpSound, 0.6f, 1, 0);

                    }
                    if (_curState != 0)
                    {
                        _coverRoler.transform.DOKill();
                    }
                });
          });
    }

    /// <summary>
    /// Replaces the cover character with the current choice under the cover's Roler child, turned
    /// 180 degrees on Y; _curCover must exist.
    /// </summary>
    public void ChangeRoler() {
        if (_coverRoler != null)
        {
            _coverRoler.transform.DOKill();
            Destroy(_coverRoler);
            _coverRoler = null;
        }
        _coverRoler = Instantiate(RolerList[GameDataManager.gameParam.curRoler], _curCover.transform.Find("Roler").transform.position, Quaternion.identity, _curCover.transform.Find("Roler").transform);
        _coverRoler.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
    }

    public void SelectPlay() {
        // Forces the cover state and input flag so Click_COVER_PLAY's check passes when play is
        // started from select.
        _curState = 0;
        _isStart = true;
        Click_COVER_PLAY();
    }

    public void ShowOver() {
        UIManager.Instance.pushPanel(UIPanelType.OverPanel);
    }


    /// <summary>
    /// Drops a gift box under this object to local y 45 over 0.8 s; the squash tweens start at 0.8
    /// s, as it lands. Then it plays a sound, pulses its scale, shakes for 0.5 s, removes its Cube
    /// child and plays the EX particles.
    /// </summary>
    public void GetGift()
    {
        GameObject gb = Instantiate(GiftBox_Pref, transform);
        gb.transform.DOScaleY(0.8f, 0.15f).SetDelay(0.8f);
        gb.transform.DOScaleX(1.2f, 0.16f).SetDelay(0.8f);
        gb.transform.DOScaleZ(1.2f, 0.16f).SetDelay(0.8f);
        gb.transform.DOLocalMoveY(45, 0.8f).SetEase(Ease.Linear).OnComplete(delegate ()
          {

              if (GameDataManager.gameParam.isSound)
              {
                  AudioController.Instance.SoundPlay("VFX_GiftBoxDown", 0.6f, 1, 0);
              }

              // The three scale tweens run one after another: to 1 from 0.15 s, to 0.8 from 0.7 s
              // and to 1.15 from 0.9 s.
              gb.transform.DOScale(1, 0.19f).SetDelay(0.15f);
              gb.transform.DOScale(0.8f, 0.15f).SetDelay(0.7f);
              gb.transform.DOScale(1.15f, 0.15f).SetDelay(0.9f);
              gb.transform.DOShakePosition(0.5f, 0.4f, 10, 90, false, true).SetDelay(0.5f).OnComplete(delegate ()
              {
                  Destroy(gb.transform.Find("Cube").gameObject);
                  gb.transform.Find("EX").GetComponent<ParticleSystem>().Play();
              });
          });
    }


    /// <summary>
    /// RolerConfig holds one character per index, '1' for unlocked and '0' for locked, and needs at
    /// least as many chars as RolerUnlockParam rows. Every met rule, A to D, writes '1' here and
    /// raises hasNew. D counts as met when ads are off.
    /// </summary>
    public void CheckRolerUnlock()
    {
        bool _isUnlock = false;
        for (int i = 0; i < RolerUnlockParam.Length; i++)
        {
            _isUnlock = false;
            // Only locked characters are checked; one already marked '1' never changes.
            if (GameDataManager.gameParam.RolerConfig[i] == '0')
            {
                switch (AllUnlockParam[i][0])
                {
                    case "A":
                        _isUnlock = true;
                        break;
                    //累计吃掉 N 颗糖果
                    case "B":
                        // B compares against the saved candy total curSuger, C against the best
                        // distance maxDis, D against adsTime.
                        if (GameDataManager.gameParam.curSuger >= int.Parse(AllUnlockParam[i][1]))
                        {
                                _isUnlock = true;
                        }
                        break;

                    //前进N米
                    case "C":

                        if (GameDataManager.gameParam.maxDis >= int.Parse(AllUnlockParam[i][1]))
                        {
                            _isUnlock = true;
                        }
                        break;

                    //看广告N次
                    case "D":
                        if (GameDataManager.gameParam.adsTime >= int.Parse(AllUnlockParam[i][1])|| !GameDataManager.gameParam.isShowAds)
                        {
                            _isUnlock = true;
                        }
                        break;

                    // E sets nothing, so a character with rule E stays locked here.
                    case "E":
                        break;
                }
            }
            if (_isUnlock)
            {
                // Strings are immutable, so the config string is rebuilt with a '1' at index i and
                // stored back.
                string _tc = GameDataManager.gameParam.RolerConfig;
                _tc = _tc.Remove(i, 1);
                _tc = _tc.Insert(i, "1");
                GameDataManager.gameParam.RolerConfig = _tc;
                GameDataManager.gameParam.hasNew = true;
            }
        }
        // Saves after every check, even when nothing was unlocked.
        GameDataManager.Instance.writeData();
    }

    /// <summary>
    /// Does nothing while the game server is down. Each goal is unlocked only when its threshold is
    /// met and its reported progress is 0 or less, so goals already reached are skipped; e.g.
    /// maxDis 120 with nothing unlocked unlocks 50points and 100points.
    /// </summary>
    public void CheckAchievements()
    {
        if (!GameServerManager.Instance.IsWorking)
        {
            return;
        }
        bool updateFlag = false;

        if (GameDataManager.gameParam.maxDis >= 50 && GameServerManager.Instance.GetAchievementProgress("50points") <= 0.0f)
        {
            GameServerManager.Instance.UnlockAchievement("50points");
            updateFlag = true;
        }

        if (GameDataManager.gameParam.maxDis >= 100 && GameServerManager.Instance.GetAchievementProgress("100points") <= 0.0f)
        {
            GameServerManager.Instance.UnlockAchievement("100points");
            updateFlag = true;
        }
        if (GameDataManager.gameParam.maxDis >= 200 && GameServerManager.Instance.GetAchievementProgress("200points") <= 0.0f)
        {
            GameServerManager.Instance.UnlockAchievement("200points");
            updateFlag = true;
        }

        if (GameDataManager.gameParam.maxDis >= 500 && GameServerManager.Instance.GetAchievementProgress("500points") <= 0.0f)
        {
            GameServerManager.Instance.UnlockAchievement("500points");
            updateFlag = true;
        }
        if (GameDataManager.gameParam.maxDis >= 1000 && GameServerManager.Instance.GetAchievementProgress("1000points") <= 0.0f)
        {
            GameServerManager.Instance.UnlockAchievement("1000points");
            updateFlag = true;
        }

        if (GameDataManager.gameParam.maxSuger >= 100 && GameServerManager.Instance.GetAchievementProgress("100candies") <= 0.0f)
        {
            GameServerManager.Instance.UnlockAchievement("100candies");
            updateFlag = true;
        }
        if (GameDataManager.gameParam.maxSuger >= 500 && GameServerManager.Instance.GetAchievementProgress("500candies") <= 0.0f)
        {
            GameServerManager.Instance.UnlockAchievement("500candies");
            updateFlag = true;
        }
        if (GameDataManager.gameParam.maxSuger >= 1000 && GameServerManager.Instance.GetAchievementProgress("1000candies") <= 0.0f)
        {
            GameServerManager.Instance.UnlockAchievement("1000candies");
            updateFlag = true;
        }
        if (GameDataManager.gameParam.maxSuger >= 2000 && GameServerManager.Instance.GetAchievementProgress("2000candies") <= 0.0f)
        {
            GameServerManager.Instance.UnlockAchievement("2000candies");
            updateFlag = true;
        }

        // Counts every '1' in RolerConfig, i.e. unlocked characters, for the 5, 10 and 15
        // character goals.
        int _tc = 0;
        for (int i = 0; i < GameDataManager.gameParam.RolerConfig.Length; i++)
        {
            _tc += ((GameDataManager.gameParam.RolerConfig[i] == '1') ? 1 : 0);
        }
        if (_tc >= 5 && GameServerManager.Instance.GetAchievementProgress("5characters") <= 0.0f)
        {
            GameServerManager.Instance.UnlockAchievement("5characters");
            updateFlag = true;
        }
        if (_tc >= 10 && GameServerManager.Instance.GetAchievementProgress("10characters") <= 0.0f)
        {
            GameServerManager.Instance.UnlockAchievement("10characters");
            updateFlag = true;
        }
        if (_tc >= 15 && GameServerManager.Instance.GetAchievementProgress("15characters") <= 0.0f)
        {
            GameServerManager.Instance.UnlockAchievement("15characters");
            updateFlag = true;
        }


        if (GameDataManager.gameParam.maxFly >= 50 && GameServerManager.Instance.GetAchievementProgress("witch") <= 0.0f)
        {
            GameServerManager.Instance.UnlockAchievement("witch");
            updateFlag = true;
        }
        if (GameDataManager.gameParam.maxBig >= 50 && GameServerManager.Instance.GetAchievementProgress("giant") <= 0.0f)
        {
            GameServerManager.Instance.UnlockAchievement("giant");
            updateFlag = true;
        }
        if (GameDataManager.gameParam.resetTime >= 100 && GameServerManager.Instance.GetAchievementProgress("100games") <= 0.0f)
        {
            GameServerManager.Instance.UnlockAchievement("100games");
            updateFlag = true;
        }

        // One notification sound however many goals were unlocked in this call, and only with
        // sound on.
        if (updateFlag && GameDataManager.gameParam.isSound)
        {

            AudioController.Instance.SoundPlay("Notification_Smooth", 0.6f, 1, 0);
        }
    }
}
