/*
 * Requests pages of global or friends scores from DatabaseManager. Each request greys out the
 * buttons and shows the spinner; the reply callback fills the rows and re-enables the buttons
 * according to the mode flags. _isGlobal picks the source, _isTop picks between the top view and
 * the view around the player's score, and _currentDisplayIndex is the page offset, resynced from
 * the first row on each reply.
 */
using UnityEngine;
using System.Collections.Generic;
using GameDefines;

/// <summary>
/// Global and friends leaderboard, paged by the number of rows. Requests are asynchronous, and all
/// buttons stay disabled until the reply comes back.
/// </summary>
public class Leaderboard : ProjectScreenBase
{
    /// <summary>
    /// Degrees added to the spinner's z rotation per step; -60 gives six positions per full turn.
    /// </summary>
    public float _deltaAngle = -60f;
    /// <summary>
    /// Seconds to wait between spinner steps.
    /// </summary>
    public float _spinnerCycleWait = 0.5f;

    public LeaderboardRow[] _rows;

    public UIButton _friendsButton;
    public UIButton _highScoresButton;
    public UIButton _myScoreButton;
    public UIButton _topScoresButton;
    public UIButton _upButton;
    public UIButton _downButton;

    public UISprite _panelLeft;
    public UISprite _panelRight;
    public UISprite _tabLeft;
    public UISprite _tabRight;
    public UIWidget _widgetLeft;
    public UIWidget _widgetRight;

    public UISprite _spinner;

    private float _lastCycleTime;
    private Transform _spinnerAnchor;

    /// <summary>
    /// Zero-based offset of the first row shown; makeMyScoreRequest sets it to -1 and passes that
    /// in place of an offset.
    /// </summary>
    private int _currentDisplayIndex;
    private bool _isGlobal = true;
    private bool _isTop = true;

    void Awake()
    {
        _lastCycleTime = Time.realtimeSinceStartup;
        _spinnerAnchor = _spinner.transform;
    }

    protected override void Update()
    {
        base.Update();

        // A step happens once more than 0.01 s has passed since _lastCycleTime. That time is then
        // pushed _spinnerCycleWait into the future, so with 0.5 the spinner turns about every half
        // second.
        float nextTime = _lastCycleTime + 0.01f;
        if (Time.realtimeSinceStartup > nextTime)
        {
            if (Time.realtimeSinceStartup > nextTime)
            {
                _lastCycleTime = Time.realtimeSinceStartup + _spinnerCycleWait;
            }
            else
            {
                _lastCycleTime = nextTime;
            }

            if (_spinnerAnchor != null)
            {
                _spinnerAnchor.rotation = Quaternion.Euler(0, 0, (_spinnerAnchor.rotation.eulerAngles.z + _deltaAngle));
            }
        }
        PersonalLogs.MelnelioLog("SPINNING:" + _spinnerAnchor.rotation);
    }

    protected override void OnShowScreen()
    {
        base.OnShowScreen();
        // Every showing resets to the global top view; OnHighScoresPressed then requests the first
        // page.
        _isGlobal = true;
        _isTop = true;
        refreshButtons();
        OnHighScoresPressed();
    }

    public void FlipTabs( bool isTabLeft)
    {
        _panelLeft.gameObject.SetActive( isTabLeft);
        _panelRight.gameObject.SetActive( !isTabLeft );
        _tabLeft.gameObject.SetActive( isTabLeft );
        _tabRight.gameObject.SetActive( !isTabLeft );
        // The active tab is drawn above the other (depth 5 over 3) in the normal colour; the
        // inactive one is greyed.
        _widgetLeft.depth = isTabLeft ? 5 : 3;
        _widgetRight.depth = isTabLeft ? 3 : 5;
        _widgetLeft.color = isTabLeft ? GlobalDefines.COLOR_NORMAL : GlobalDefines.COLOR_DISABLED;
        _widgetRight.color = !isTabLeft ? GlobalDefines.COLOR_NORMAL : GlobalDefines.COLOR_DISABLED;
    }

    public void OnFriendsPressed()
    {
        SoundGUIPress();
        _currentDisplayIndex = 0;
        _isTop = true;
        clearRows();
        makeFriendsScoresRequest();
    }

    public void OnHighScoresPressed()
    {
        SoundGUIPress();
        _currentDisplayIndex = 0;
        _isTop = true;
        clearRows();
        makeHighScoresRequest();
    }

    public void OnMyScorePressed()
    {
        SoundGUIPress();
        clearRows();
        makeMyScoreRequest();
    }

    public void OnTopScorePressed()
    {
        SoundGUIPress();
        clearRows();
        makeTopScoreRequest();
    }

    public void OnUpPressed()
    {
        // Already at the top page, so nothing is requested.
        if( _currentDisplayIndex <= 0)
        {
            return;
        }
        moveOnCurrent( -_rows.Length );
    }

    public void OnDownPressed()
    {
        // Down has no bound here; refreshButtons enables it only when the previous page came back
        // full.
        moveOnCurrent( _rows.Length );
    }

    public override void OnBackPressed()
    {
        BaseBuilding.Instance.suspendRaycast();
        base.OnBackPressed();
    }

    private void moveOnCurrent( int indexChange)
    {
        // Pages move by the row count and are clamped at 0; with 8 rows at offset 4, Up goes to 0,
        // not -4.
        _currentDisplayIndex = Mathf.Max( 0, _currentDisplayIndex + indexChange);
        SoundGUIPress();
        clearRows();
        if(_isGlobal)
        {
            makeHighScoresRequest();
        }
        else
        {
            makeFriendsScoresRequest();
        }
    }

    private void makeTopScoreRequest()
    {
        _isTop = true;
        _currentDisplayIndex = 0;
        disableAll();
        if(_isGlobal)
        {
            // refreshRows fills both callback slots, so whichever one DatabaseManager invokes
            // refreshes the rows and buttons.
            DatabaseManager.Instance.makeHighScoresRequest(0, _rows.Length, refreshRows, refreshRows);
        }
        else
        {
            DatabaseManager.Instance.makeFriendsScoresRequest(0, _rows.Length, refreshRows, refreshRows);
        }
    }

    private void makeMyScoreRequest()
    {
        _isTop = false;
        _currentDisplayIndex = -1;
        disableAll();
        if(_isGlobal)
        {
            DatabaseManager.Instance.makeHighScoresRequest(-1, _rows.Length, refreshRows, refreshRows);
        }
        else
        {
            DatabaseManager.Instance.makeFriendsScoresRequest(-1, _rows.Length, refreshRows, refreshRows);
        }
    }

    private void makeHighScoresRequest()
    {
        _isGlobal = true;
        disableAll();
        DatabaseManager.Instance.makeHighScoresRequest(_currentDisplayIndex, _rows.Length, refreshRows, refreshRows);
    }

    private void makeFriendsScoresRequest()
    {
        _isGlobal = false;
        disableAll();
        DatabaseManager.Instance.makeFriendsScoresRequest(_currentDisplayIndex, _rows.Length, refreshRows, refreshRows);
    }

    private void refreshButtons()
    {
        ActivateLoadingSpinner(true);
        // Friends is offered only in global mode with a valid friends list; the button for the
        // current mode is disabled.
        _friendsButton.isEnabled = Facades<FacebookFacade>.Instance._pIsFriendsListValid && _isGlobal;
        _highScoresButton.isEnabled = !_isGlobal;
        FlipTabs( !_isGlobal );
        // My Score and Top Scores swap places, so only one of them is visible at a time, depending
        // on _isTop.
        _myScoreButton.gameObject.SetActive( _isTop );
        _myScoreButton.isEnabled = _isTop;
        _topScoresButton.gameObject.SetActive( !_isTop );
        _topScoresButton.isEnabled = !_isTop;
        _upButton.isEnabled = _currentDisplayIndex > 0;
        // Down is enabled only when the last row is shown, meaning the reply filled the whole
        // page.
        _downButton.isEnabled = _rows[_rows.Length-1] != null && _rows[_rows.Length-1].gameObject.activeInHierarchy;
    }

    private void disableAll()
    {
        ActivateLoadingSpinner(true);
        _friendsButton.isEnabled = false;
        _highScoresButton.isEnabled = false;
        _myScoreButton.isEnabled = false;
        _topScoresButton.isEnabled = false;
        _upButton.isEnabled = false;
        _downButton.isEnabled = false;
    }

    private void clearRows()
    {
        if(_rows == null || _rows.Length == 0)
        {
            return;
        }

        for(int i=0;i<_rows.Length;i++)
        {
            _rows[i].gameObject.SetActive( false );
        }
    }

    private void refreshRows(List<FormDataEntry[]> allPlayerData)
    {
        // Responses can arrive after the screen closed; they are ignored then. An empty response
        // leaves the rows cleared and gives the buttons back.
        if(!gameObject.activeInHierarchy || _rows == null || _rows.Length == 0)
        {
            return;
        }

        if(allPlayerData == null || allPlayerData.Count == 0)
        {
            refreshButtons();
            ActivateLoadingSpinner(false);
            return;
        }

        for(int i=0;i<_rows.Length;i++)
        {
            // Rows past the end of the reply, or with empty entries, are hidden, so a short last
            // page leaves the trailing rows off.
            if(i>=allPlayerData.Count || allPlayerData[i] == null || allPlayerData[i].Length == 0)
            {
                _rows[i].gameObject.SetActive( false );
                continue;
            }
            _rows[i].gameObject.SetActive( true ); 
            _rows[i].populateBar( allPlayerData[i] );
        }

        // The offset is resynced from the first row's 1-based position; a first row at position 21
        // gives offset 20, which Up and Down then page from after a My Score request.
        _currentDisplayIndex = _rows[0]._position-1;
        refreshButtons();
        // Must come after refreshButtons, because refreshButtons turns the spinner back on.
        ActivateLoadingSpinner(false);
    }

    private void ActivateLoadingSpinner(bool isActive)
    {
        _spinner.gameObject.SetActive(isActive);
    }
}
