/*
 * Shows the story cutscene for the current world and level, then loads the scene named by the GoTo
 * preference. Start finds the level in a descriptor table and adds the matching prefab to a scroll
 * list, or loads the next scene at once when nothing matches. From the next frame on, Update
 * scrolls the selected item to the centre and waits for a tap or a five-second countdown.
 * NextClick then moves to the next item. After the last one, Update scrolls it off the left edge
 * and calls ChangeScene.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using RalviDex;

/// <summary>
/// Ties a world and level to an index into _cutScenesPrefabs.
/// </summary>
public class CutSceneDescriptor
{
    public CutSceneDescriptor(int worldId , int trueSelectedLevel , int index)
    {
        this.WorldId = worldId;
        this.TrueSelectedLevel = trueSelectedLevel;
        this.Index = index;
    }

    public int WorldId { get; private set; }
    public int TrueSelectedLevel { get; private set; }
    public int Index { get; private set; }
}

public class CutScenes : MonoBehaviour
{
    public GameObject[] _cutScenesPrefabs;

    private UIScrollList _scrollList;
    private RalviDex.SortedList<float , Transform> sortedList;
    private Transform _selectedTransform;

    private float _acc = 10;
    private float _speed;
    private float _timeToNext = 5f;
    private int _selectedIndex;
    private SpriteText _loadingLabel;
    private PackedSprite _loadingImage;
    private bool _canDoNext;
    private float _countToNext; 
    private bool _firstUpdate = true;
    private bool _goOff;

    IList<CutSceneDescriptor> _cutSceneDescriptors;
    /// <summary>
    /// Built once on first read: world 1 levels 1, 6 and 31 and world 3 levels 1, 14 and 31 use
    /// prefabs 0 to 5 in that order.
    /// </summary>
    private IList<CutSceneDescriptor> CutSceneDescriptors
    {
        get
        {
            if ( this._cutSceneDescriptors == null )
            {
                this._cutSceneDescriptors = new List<CutSceneDescriptor>();
                this._cutSceneDescriptors.Add( new CutSceneDescriptor ( 1 , 1, 0 ));
                this._cutSceneDescriptors.Add( new CutSceneDescriptor( 1, 6 , 1 ));
                this._cutSceneDescriptors.Add( new CutSceneDescriptor ( 1 , 31 , 2 ));

                this._cutSceneDescriptors.Add( new CutSceneDescriptor ( 3 , 1 , 3 ));
                this._cutSceneDescriptors.Add( new CutSceneDescriptor( 3 , 14 , 4 ));
                this._cutSceneDescriptors.Add( new CutSceneDescriptor ( 3 , 31 , 5 ));
            }

            return this._cutSceneDescriptors;
        }
    }

    void Start () 
    {
		_scrollList = transform.FindChild("ScrollList").GetComponent<UIScrollList>();
        _loadingLabel = GameObject.Find("LoadingLabel").GetComponent<SpriteText>();
        _loadingImage = GameObject.Find("LoadingImage").GetComponent<PackedSprite>();
        _loadingImage.Hide(true);

        string goTo = PlayerPrefs.GetString(PlayerPrefsKeys.GoTo.ToString(), "menu");
        LevelManager lm = GameManager.LevelManager;

        foreach(CutSceneDescriptor csd in this.CutSceneDescriptors)
        {
            // A match plays when GoTo is not "menu"; level 31 cutscenes also play on the way back
            // to the menu. Only the first match is used.
            if(csd.WorldId == lm.WorldId && csd.TrueSelectedLevel == lm.TrueSelectedLevel && goTo != "menu")
            {
                GameObject go = (GameObject)Instantiate( _cutScenesPrefabs[csd.Index] );
                _scrollList.AddItem(go);

                return;
            }
            else if(csd.WorldId == lm.WorldId && csd.TrueSelectedLevel == lm.TrueSelectedLevel && lm.TrueSelectedLevel == 31 && goTo == "menu")
            {
                GameObject go = (GameObject)Instantiate( _cutScenesPrefabs[csd.Index] );
                _scrollList.AddItem(go);

                return;
            }
        }

        // Se for passado por todos e nao encontrar nenhum correspondente vai direto pra gameplay, pois a cena
        // solicitada nao eh de cutscene
        ChangeScene();
	}

    void Update()
    {
        // The item list is built here on the first frame, after Start has added its item, ordered
        // by each item's x position.
        if(_firstUpdate)
        {
            _firstUpdate = false;

            sortedList = new RalviDex.SortedList<float, Transform>();
            GameObject[] gos = GameObject.FindGameObjectsWithTag("CutScene");
            foreach(GameObject go in gos)
            {
                this.sortedList.Add(go.transform.position.x , go.transform);
            }

            if(this.sortedList.Count == 0)
                return;

            this._selectedIndex = 0;
            this._selectedTransform = sortedList.Values[this._selectedIndex];
            this._speed = 0;
            this._scrollList.ScrollPosition = -3;
        }
        else
        {
            if(this.sortedList.Count == 0)
                return;

            if(!this._goOff)
            {
                // Spring toward the centre. While the selected item is more than 0.1 from x = 0,
                // speed grows by _acc per second toward the side of its offset. Speed is zeroed
                // first when it points the other way, so an overshoot starts back from rest.
                if(Mathf.Abs(_selectedTransform.position.x) > .1f)
                {
                    this._canDoNext = false;

                    if(_selectedTransform.position.x > 0 && this._speed < 0)
                        this._speed = 0;
                    else if(_selectedTransform.position.x < 0 && this._speed > 0)
                        this._speed = 0;

                    this._speed += (_selectedTransform.position.x > 0 ? this._acc : -this._acc) * Time.deltaTime;
                    this._scrollList.ScrollPosition += this._speed * Time.deltaTime;
                }
                else if(!this._canDoNext)
                {
                    // Once the item is centred, taps are accepted and the five-second auto-advance
                    // begins.
                    this._canDoNext = true;
                    this._countToNext = this._timeToNext;
                }
            }
            else
            {
                // Leaving: keep accelerating until the last item's right edge, x + width / 2,
                // passes the left screen edge at −ScreenWidth / 2.
                if(this._selectedTransform.position.x + this._selectedTransform.GetComponent<PackedSprite>().width/2f > -GameManager.ScreenWidth/2f)
                {
                    this._speed += this._acc * Time.deltaTime;
                    this._scrollList.ScrollPosition += this._speed * Time.deltaTime;
                }
                else
                {
                    ChangeScene();
                }
            }

            for(int i = 0 ; i  < this.sortedList.Count ; i++)
            {
                // Items shrink with distance from the centre: with ScreenWidth 20, an item at x 6
                // gets scale 1 − 6 / 20 / 1.5 = 0.8.
                sortedList.Values[i].transform.localScale = Vector3.one * (1- Mathf.Abs(sortedList.Values[i].position.x)/GameManager.ScreenWidth/1.5f);
            }

            if(_canDoNext && Constants.IsDown)
            {
                NextClick();
            }

            // The countdown runs only while positive. It calls NextClick once when it drops below
            // zero, unless a tap has already moved on.
            if(this._countToNext > 0)
            {
                this._countToNext -= Time.deltaTime;
                if(this._countToNext < 0 && this._canDoNext)
                {
                    NextClick();
                }
            }

        }
    }

    private void NextClick()
    {
        this._canDoNext = false;

        // On the last item the scroll switches to leaving; otherwise the next item becomes the
        // target. The index never wraps, because the last item is handled first.
        if(this._selectedIndex == this.sortedList.Count - 1)
        {
            this._speed = 0;
            this._goOff = true;
        }
        else
        {
            this._speed = 0;
            this._selectedIndex = (this._selectedIndex + 1)%this.sortedList.Count;
            this._selectedTransform = sortedList.Values[_selectedIndex];
        }
    }

    public void ChangeScene()
    {
        // Shows the loading image and label before loading. For gameplay the image plays animation
        // 1, 2 or 3 from SelectedLevel % 3 + 1, so level 7 plays "2".
        GC.Collect();
        _loadingImage.Hide(false);
        _loadingLabel.Hide(false);
        string goTo = PlayerPrefs.GetString(PlayerPrefsKeys.GoTo.ToString(), "menu");
        if ( goTo == "gameplay" )
            _loadingImage.PlayAnim( ( 1 + ( GameManager.LevelManager.SelectedLevel % 3 ) ).ToString() );
        else
            _loadingImage.RevertToStatic();
        Application.LoadLevel( goTo );
    }
}
