using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// The road: tiles CubeSize apart along +X, each step forward one lane towards +Z (L) or -Z (R).
/// The path always goes on through L or R; a trap only stands beside the path, so there is always
/// a way around it. Once the run has started the tiles fall step after step from the start.
/// </summary>
public class MapManager : MonoBehaviour {

    public static MapManager get;

    /// <summary>
    /// Placeholder cube; its children Suger, Trap, SP and Big show the item, Tip the guide mark.
    /// </summary>
    public GameObject CubePref;
    public float CubeSize = 20;
    public Vector3 BeginPos = new Vector3(60, 0, 0);
    /// <summary>
    /// Seconds between the falls of two steps of the road.
    /// </summary>
    public float FallTime = 0.6f;
    /// <summary>
    /// Tiles skipped by a flight; even, so the landing tile is on the character's lane.
    /// </summary>
    public int FlyCount = 10;
    public int AheadCount = 12;
    /// <summary>
    /// One colour per scheme, in the order of OverPanel.ShowCubeArr.
    /// </summary>
    public Color[] CubeColors;

    private class Cube
    {
        public GameObject obj;
        public int index, step, lane, type;
        public bool isFall;
    }

    private static string[] ItemNames = new string[] { "", "", "Trap", "Suger", "SP", "Big" };

    private List<Cube> _cubes = new List<Cube>();
    private Dictionary<(int, int), Cube> _map = new Dictionary<(int, int), Cube>();
    // Tiles the character came from, so W goes back the way it came.
    private Stack<int> _back = new Stack<int>();
    private int _curIndex = 0;
    private int _pathIndex = 0;
    private int _fallIndex = 0;
    private float _fallTime = 0;
    private bool _isFall = false;
    private int _flyEnd = 0;
    private int _bgIndex = 0;

    public int CurIndex
    {
        get { return _curIndex; }
    }

    public int BgIndex
    {
        get { return _bgIndex; }
    }

    void Awake()
    {
        get = this;
    }

    void Update()
    {
        if (!_isFall)
        {
            return;
        }
        _fallTime += Time.deltaTime;
        while (_isFall && _fallTime >= FallTime && _fallIndex < _cubes.Count)
        {
            _fallTime -= FallTime;
            // The tiles of one step fall together.
            for (int step = _cubes[_fallIndex].step; _fallIndex < _cubes.Count && _cubes[_fallIndex].step == step; _fallIndex++)
            {
                Fall(_cubes[_fallIndex]);
            }
        }
    }

    void Fall(Cube c)
    {
        c.isFall = true;
        GameObject obj = c.obj;
        obj.transform.DOMoveY(-80, 1.2f).SetEase(Ease.Linear).OnComplete(delegate ()
        {
            Destroy(obj);
        });
        if (c.index == _curIndex && GameManager.get.IsStart && !GameManager.get.IsFly)
        {
            GameManager.get.Drop(1, obj.transform.position);
        }
    }

    Vector3 PosOf(int step, int lane)
    {
        return BeginPos + new Vector3(step * CubeSize, 0, lane * CubeSize);
    }

    int Add(int step, int lane, int type)
    {
        Cube c = new Cube();
        c.index = _cubes.Count;
        c.step = step;
        c.lane = lane;
        c.type = type;
        c.obj = Instantiate(CubePref, PosOf(step, lane), Quaternion.identity, GameManager.get.MapCountent.transform);
        _cubes.Add(c);
        _map[(step, lane)] = c;
        ShowItem(c);
        return c.index;
    }

    void ShowItem(Cube c)
    {
        for (int i = 2; i < ItemNames.Length; i++)
        {
            c.obj.transform.Find(ItemNames[i]).gameObject.SetActive(c.type == i);
        }
    }

    /// <summary>
    /// Lays the road up to AheadCount steps past the furthest step reached. From step 4 on, a path
    /// tile may carry candy (20%), a special item (3%) or a grow item (3%), and a trap may stand on
    /// the other side (25%).
    /// </summary>
    void Lay()
    {
        while (_cubes[_pathIndex].step < GameDataManager.gameParam.curDis + AheadCount)
        {
            Cube last = _cubes[_pathIndex];
            int step = last.step + 1;
            int dir = Random.Range(0, 2) * 2 - 1;
            int type = 0;
            int r = Random.Range(0, 100);
            if (step > 3)
            {
                type = r < 20 ? 3 : r < 23 ? 4 : r < 26 ? 5 : 0;
            }
            _pathIndex = Add(step, last.lane + dir, type);
            if (step > 3 && Random.Range(0, 100) < 25)
            {
                Add(step, last.lane - dir, 2);
            }
        }
    }

    void Clear()
    {
        foreach (Cube c in _cubes)
        {
            if (c.obj)
            {
                Destroy(c.obj);
            }
        }
        _cubes.Clear();
        _map.Clear();
        _back.Clear();
        _isFall = false;
    }

    public Vector3 InitAndGetBeginPos()
    {
        Clear();
        GameDataManager.gameParam.curDis = 0;
        _curIndex = _fallIndex = 0;
        _fallTime = 0;
        _pathIndex = Add(0, 0, 0);
        Lay();
        return _cubes[0].obj.transform.position;
    }

    /// <summary>
    /// L and R go one step forward, W back onto the tile the character came from. Where no tile
    /// stands, w is 1 (hole) and CurIndex stays. The first hop starts the falling.
    /// </summary>
    public Vector4 GoNextAndGetType(string RLW)
    {
        _isFall = true;
        Cube cur = _cubes[_curIndex];
        Cube next = null;
        int step = cur.step + 1;
        int lane = cur.lane + (RLW == "L" ? 1 : -1);
        if (RLW == "W")
        {
            step = cur.step - 1;
            lane = cur.lane;
            if (_back.Count > 0)
            {
                next = _cubes[_back.Peek()];
                step = next.step;
                lane = next.lane;
            }
        }
        else
        {
            _map.TryGetValue((step, lane), out next);
        }
        Vector4 p = PosOf(step, lane);
        if (next == null || next.isFall)
        {
            p.w = 1;
            return p;
        }
        if (RLW == "W")
        {
            _back.Pop();
        }
        else
        {
            _back.Push(_curIndex);
        }
        MoveTo(next);
        p.w = next.type;
        return p;
    }

    void MoveTo(Cube c)
    {
        _curIndex = c.index;
        if (c.step > GameDataManager.gameParam.curDis)
        {
            GameDataManager.gameParam.curDis = c.step;
            Lay();
        }
    }

    /// <summary>
    /// Lays the road past the character anew: a zigzag of plain tiles that comes back to the
    /// character's lane on the landing tile, FlyCount steps on. Returns FlyCount.
    /// </summary>
    public float FlyReady()
    {
        Cube cur = _cubes[_curIndex];
        for (int i = _cubes.Count - 1; i > _curIndex; i--)
        {
            Destroy(_cubes[i].obj);
            _map.Remove((_cubes[i].step, _cubes[i].lane));
            _cubes.RemoveAt(i);
        }
        for (int s = 1; s <= FlyCount; s++)
        {
            _pathIndex = Add(cur.step + s, cur.lane + s % 2, 0);
        }
        _flyEnd = _pathIndex;
        return FlyCount;
    }

    public void FlyUpdate()
    {
        if (_curIndex < _flyEnd)
        {
            _back.Push(_curIndex);
            MoveTo(_cubes[_curIndex + 1]);
        }
    }

    public void ShowCubeTip()
    {
        for (int i = 1; i < _cubes.Count && _cubes[i].step <= 3; i++)
        {
            _cubes[i].obj.transform.Find("Tip").gameObject.SetActive(true);
        }
    }

    public void HideCubeTip()
    {
        foreach (Cube c in _cubes)
        {
            if (c.obj)
            {
                c.obj.transform.Find("Tip").gameObject.SetActive(false);
            }
        }
    }

    public void Over()
    {
        _isFall = false;
    }

    public void CubeClear(int i)
    {
        _cubes[i].type = 0;
        ShowItem(_cubes[i]);
    }

    public void TrapEffect(int i)
    {
        _cubes[i].obj.transform.Find("Trap").DOScaleY(2, 0.15f).SetLoops(2, LoopType.Yoyo);
    }

    public void TrapDestory(int i)
    {
        _cubes[i].obj.transform.DOShakePosition(0.3f, 2);
    }

    public void SugerEffect(int i)
    {
        _cubes[i].obj.transform.DOLocalMoveY(-3, 0.1f).SetLoops(2, LoopType.Yoyo);
    }

    /// <summary>
    /// The special or grow item is used up: it leaves the tile, which shakes.
    /// </summary>
    public void SPEffect(int i, Transform t)
    {
        CubeClear(i);
        _cubes[i].obj.transform.DOShakeScale(0.3f, 0.3f);
    }

    public void ChangeColor(float time)
    {
        _bgIndex = (_bgIndex + 1) % CubeColors.Length;
        CubePref.GetComponent<MeshRenderer>().sharedMaterial.DOColor(CubeColors[_bgIndex], time);
    }

    public void RestartReady()
    {
        Clear();
        GameManager.get.GameStart();
    }

    public void ReturnCover()
    {
        Clear();
        GameManager.get.ShowCover();
    }

    public void ReturnSelect()
    {
        Clear();
        GameManager.get.ShowSelect(false);
    }
}
