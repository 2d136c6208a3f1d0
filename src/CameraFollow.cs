/*
 * Moves an orthographic camera after the object named Player. Each ManualUpdate eases the camera
 * toward a point ahead of the player's facing, then snaps it so the player stays inside a central
 * box. DoFreezeTranslate stops game time and hands the driving to Update. Update keeps the camera,
 * wall background and parallax moving until NotAdjustedPosition sees the camera arrive and
 * restores the time scale. Start registers the component with GameManager and calls Reset.
 */
using UnityEngine;
using RalviDex;

/// <summary>
/// Camera que controla o posicionamento da cÃ¢mera durante a gameplay
/// </summary>
public class CameraFollow : MonoBehaviour 
{
    private Player _dir;
    private float _speed = .8f;
    /// <summary>
    /// _yfactor and _xfactor are fractions of the screen height and width: how far the player may
    /// drift from the camera centre on each side before ManualUpdate pins the camera to them.
    /// </summary>
    private float _yfactor = .32f;
    private float _xfactor = .32f;


    private float _lastUpdate;
    private float _count;
    /// <summary>
    /// Set by DoFreezeTranslate and cleared by NotAdjustedPosition once the camera arrives; while
    /// it is set, Update drives the camera and the box clamp is skipped.
    /// </summary>
    private bool _isFreezeTranslate;
    private bool _isCenter;

    void Start () 
    {
        GameManager.CameraFollow = this;
        Reset();
    }

    public void Reset()
    {
        this._dir = null;
        this.transform.position = new Vector3( 0 , 0 , -1 );

        // Centre mode is used for package 2 level 30, found from level statistics or from the
        // scene name. It gets a wider view (size 10 instead of 8).
        if ( (GameManager.HaveInstance && GameManager.LevelManager.LevelStatistic.Number == 30 && GameManager.LevelManager.LevelStatistic.Package == 2) || Application.loadedLevelName == "02_30" )
        {
            this._isCenter = true;
            GetComponent<Camera>().orthographicSize = 10f;
        }
        else
        {
            this._isCenter = false;
            GetComponent<Camera>().orthographicSize = 8f;
        }
    }

    public void ManualUpdate(){

        if ( this._dir == null) {
            if ( GameObject.Find ( "Player" ) != null ){
                this._dir = GameObject.Find ( "Player" ).GetComponent<Player> ();
            }
            else{
                return;
            }
        }

        if ( GameManager.IsLevelClear )
        {
            return;
        }

        Vector3 dirPosition = this._dir.transform.position;
        Vector3 nPosition = NotAdjustedPosition ( dirPosition );

        if ( !_isFreezeTranslate ) {
            float? x = null, y = null;

            // Box clamp. Example: ScreenHeight 16 gives a margin of 16 × 0.32 = 5.12. With the
            // player at y 10 and the eased camera at y 3, 10 > 8.12, so y becomes 10 − 5.12 =
            // 4.88. An axis left null keeps the eased value.
            if ( dirPosition.y > nPosition.y + GameManager.ScreenHeight * _yfactor ) {
                y = dirPosition.y - GameManager.ScreenHeight * _yfactor;
            } else if ( dirPosition.y < nPosition.y - GameManager.ScreenHeight * _yfactor ) {
                y = dirPosition.y + GameManager.ScreenHeight * _yfactor;
            }
            if ( dirPosition.x > nPosition.x + GameManager.ScreenWidth * _xfactor ) {
                x = dirPosition.x - GameManager.ScreenWidth * _xfactor;
            } else if ( dirPosition.x < nPosition.x - GameManager.ScreenWidth * _xfactor ) {
                x = dirPosition.x + GameManager.ScreenWidth * _xfactor;
            }

            nPosition = new Vector3 ( x ?? nPosition.x , this._isCenter ? 8.8f : y ?? nPosition.y , -1 );
        }
        
        if ( Vector3.Distance ( nPosition , this.transform.position ) > 0.001f ) {
            this.transform.position = nPosition;
        }
    }

    public void Update()
    {
        // Runs only while frozen and not paused. The time scale is 0 then, so this path alone
        // keeps the camera, background and parallax updating.
        if ( this._isFreezeTranslate && !GameManager.IsPaused ) {
            this.ManualUpdate ();
            if(GameManager.WallBackgroundManager != null)
            {
                GameManager.WallBackgroundManager.ManualUpdate ();
            }

            GameManager.UpdateParallaxGrops();
        }
    }

    public void DoFreezeTranslate(){
        Time.timeScale = 0;
        this._isFreezeTranslate = true;
    }

    /// <summary>
    /// Retorna a posiÃ§Ã£o apÃ³s o ajuste de velocidades
    /// </summary>
    /// <param name="dirPosition">PosiÃ§Ã£o do robÃ´</param>
    /// <returns>PosiÃ§Ã£o do robÃ´</returns>
    public Vector3 NotAdjustedPosition ( Vector3 dirPosition ) {
        // Real time since the previous call replaces Time.deltaTime when that is 0, as it is while
        // the time scale is 0.
        float upToNow = Time.realtimeSinceStartup - this._lastUpdate;
        this._lastUpdate = Time.realtimeSinceStartup;
        float deltaTime = Time.deltaTime == 0 ? upToNow : Time.deltaTime;

        // Posição a ser alcançada...
        Vector3 mPosition;
        if ( this._isCenter )
        {
            mPosition = dirPosition + new Vector3 ( 0, 0, -1 );
        }
        else if ( this._dir.DirectionType == DirectionType.Left || this._dir.DirectionType == DirectionType.Right) {
            mPosition = dirPosition + new Vector3 ( 
                ( this._dir.Direction.x * ( GameManager.ScreenWidth / 3.2f ) ) ,
                0,
                -1
            );
        } else {
            mPosition = dirPosition + new Vector3 ( 
                0,
                ( this._dir.Direction.x * ( GameManager.ScreenHeight / 3.2f ) ) ,
                -1
            );
        }

        Vector3 cPosition = this.transform.position;

        // Calcula o movimento da câmera...
        Vector3 vector = ( mPosition - cPosition ).normalized;

        // Calcula a distancia
        float distanceToTarget = Vector3.Distance ( mPosition , cPosition );

        // The step grows with distance: speed 0.8, distance 5 and a 0.02 s frame give 0.8 × (1 +
        // 9) × 0.02 = 0.16 units. With game time stopped the step is at least 0.005, so the camera
        // still arrives.
        float dispTotal = this._speed * (1f + distanceToTarget * 1.8f) * deltaTime;
        if ( Time.deltaTime == 0 ) {
            dispTotal = Mathf.Max ( dispTotal , 0.005f );
        }

        // Calcula o shake da câmera
        if ( distanceToTarget < dispTotal ) {
            if ( this._isFreezeTranslate ) {
                Time.timeScale = 1;
                this._isFreezeTranslate = false;
            }
            return new Vector3 ( mPosition.x , mPosition.y , -1 );
        } else {
            Vector3 translate = cPosition + vector * dispTotal;

            return new Vector3 ( translate.x , translate.y , -1 );
        }
    }
}
