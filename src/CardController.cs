/*
 * Drives one card: it reads a single touch each frame, turns a short tap into a selection toggle
 * that slides the card up to PopupPosition or back down to OriginalY, and animates every slide
 * with the moveToTarget coroutine. canMoving gates all input on player mode, whose turn it is,
 * game state and whether a slide is already running. When a slide ends while the status is OnDrag,
 * the card is marked as put and putCard reports it to GameManagement and UserManagement, which
 * hands on the turn. PopupCard restarts the slide from the current position, so TargetPosition
 * must be set before calling it.
 */
using UnityEngine;
using System.Collections;

public class CardController : MonoBehaviour {
    /// <summary>
    /// Only cards with IsPlayer true react to touch; putCard clears it, so a card that has been put
    /// stops responding.
    /// </summary>
    public bool IsPlayer ;
    public float       MovementSpeed   	    = 5.0f;
    /// <summary>
    /// Duration in seconds of a slide; a tap uses a third of it, e.g. 0.5 gives about 0.167.
    /// </summary>
    public float       MovementTime    	    = 0.5f;

    /// <summary>
    /// Becomes true once a drag slide lands; canMoving then refuses any further move outside an
    /// exchange.
    /// </summary>
    public bool CardOnDesk { get { return isPut; }   set { isPut = value; }}
    private bool isPut;

    public Transform PopupTransform;

    private SpriteRenderer  spriteForView;
    private BoxCollider2D   boxCollider;

    /// <summary>
    /// Interpolation start point, refreshed from the current position by PopupCard and
    /// ForceMoveCard so an interrupted slide continues from where it stopped.
    /// </summary>
    private Vector3 beginPosition;
    /// <summary>
    /// World-space touch points captured at Began and Ended.
    /// </summary>
    private Vector3 startPosition;
    private Vector3 endPosition;
    float delta ;
    float deltaY ;
    public Vector3 PopupPosition;
    public Vector3 TargetPosition;
    /// <summary>
    /// Resting height captured in Start; a card above it counts as popped up, that is selected.
    /// </summary>
    public float OriginalY ;

    /// <summary>
    /// Holds the Began time, then is overwritten with the hold duration at Ended.
    /// </summary>
    private float   clickTime 			    = 0.0f;

    /// <summary>
    /// True while a slide runs and blocks canMoving; after a drag slide it stays true until putCard
    /// clears it.
    /// </summary>
    private bool 	movingProcess			= false;
    private string 	spriteName 				= "";
    private int 	ownerIndex				= 0;
    
    private Constants.ETouchStatus 	touchStatus		= Constants.ETouchStatus.NONE;
    private Constants.ECardStatus 	cardStatus		= Constants.ECardStatus.PLAYING;

    public string SpriteName { get { return spriteName; } set { spriteName = value; } }
    public int    Owner { get { return ownerIndex; } set { ownerIndex = value; } }
    public Constants.ETouchStatus TouchStatus { get { return touchStatus; } set { touchStatus = value; } }
    public Constants.ECardStatus CardStatus { get { return cardStatus; } set { cardStatus = value; } }

    public AudioClip[] Clips;
    private AudioSource audioSource;
    /// <summary>
    /// Indexes Clips in declaration order, Put 0, Error 1, Tap 2, so Clips needs at least three
    /// entries.
    /// </summary>
    enum ESound{
        Put,
        Error,
        Tap
    }

		void Awake () {
			touchStatus = Constants.ETouchStatus.NONE;
			startPosition = endPosition = Vector3.zero;
			movingProcess = false;
			isPut = false;
		}

    /// <summary>
    /// Caches components and the resting and popup positions; PopupTransform must be assigned in
    /// the scene before this runs.
    /// </summary>
    void Start() {
        clickTime = Time.time;        		
        spriteForView = this.GetComponentInChildren<SpriteRenderer>();
        boxCollider =  this.GetComponent<BoxCollider2D>();
        OriginalY = transform.position.y;
        PopupPosition = PopupTransform.position;
        beginPosition = this.transform.position;
    }

    //property
    public bool SetPlayerMode	{ set { IsPlayer = value; } }

    //private funcs
    private bool canMoving(){
        // Checks run in order, so during an exchange any idle, non-hidden player card may move,
        // skipping the turn, put and touch checks; the game-end check applies only outside an
        // exchange.
        if(!IsPlayer) return false;
        if(this.movingProcess)  return false;
        if(cardStatus == Constants.ECardStatus.HIDDEN)    return false;

        if(GameManagement.GetSharedInstance().InExchangeProcess) {
            return true;
        }else{
            if(GameManagement.GetSharedInstance().IsGameEnd){
                return false;
            }
        }
        if (ownerIndex != GameManagement.GetSharedInstance().ActivePlayer) return false;
        if(isPut) return false;

        // A pending tap or drag result blocks new input until the slide resets the status.
        if(touchStatus == Constants.ETouchStatus.OnTouch || touchStatus == Constants.ETouchStatus.OnDrag ){return false;}
        return true;
    }


    /// <summary>
    /// Lerps x and y from beginPosition to TargetPosition by elapsed time, e.g. halfway through a
    /// 0.5 s slide t is 0.5 and the card sits midway, while z is held at TargetPosition.z
    /// throughout.
    /// </summary>
    IEnumerator moveToTarget(){
        movingProcess = true;

        if(spriteForView != null){
            spriteForView.transform.rotation = Quaternion.identity;
        }
        float lMoveTime = MovementTime;
        if (touchStatus == Constants.ETouchStatus.OnTouch){
            // A tap slide is three times faster than the configured time.
            lMoveTime = MovementTime/3.0f;
        }
        float     t                 = 0.0f;
        float     begin_time        = Time.time;
        // The loop can end before t reaches 1, so the position is snapped to the exact target
        // afterwards.
        while(Time.time - begin_time <= lMoveTime){

            t = (Time.time - begin_time)/lMoveTime;
            float x = Mathf.Lerp(beginPosition.x, TargetPosition.x, t);
            float y = Mathf.Lerp(beginPosition.y, TargetPosition.y, t);
            this.transform.position = new Vector3(x, y, TargetPosition.z);
            yield return 0;
        }

        this.transform.position = 	TargetPosition;

        // A drag slide leaves movingProcess true; putCard resets it after reporting the card.
        if(touchStatus == Constants.ETouchStatus.OnDrag){

            isPut = true;
            // SendMessage invokes putCard on this GameObject's components, including this one.
            this.SendMessage("putCard");
            PlaySound(ESound.Put);

        } else {
            touchStatus = Constants.ETouchStatus.NONE;
            movingProcess = false;
        }
    }

    public void PopupCard() {
        StopAllCoroutines();
        beginPosition = this.transform.position;
        StartCoroutine("moveToTarget");
    }

    public void ForceMoveCard(){
        StopAllCoroutines();
        beginPosition = this.transform.position;
        TargetPosition = GameManagement.GetSharedInstance().GetPutPosition();
        StartCoroutine("moveToTarget");
    }

    public void putCard(){
        // Captured before the card is put and forwarded to PullCard.
        bool bDouble = GameManagement.GetSharedInstance().isDoubleCard();
        bool bSuccess = GameManagement.GetSharedInstance().PutCardOnDesktop(spriteName);
        UserManagement.GetInstance().RemoveCardFromUser(this.ownerIndex, spriteName);
        // A successful put keeps the turn with this player; otherwise it passes to the next seat,
        // and after the last seat dealt back to seat 0, e.g. 3 gives 0 with four seats.
        if(bSuccess){
            GameManagement.GetSharedInstance().ActivePlayer = this.ownerIndex ;
        }else{
            // A failed put passes the turn to the next seat, wrapping to 0, e.g. owner 3 of 4
            // users gives 0.
            GameManagement.GetSharedInstance().ActivePlayer = (this.ownerIndex + 1) % UserManagement.GetInstance().UserCount;
        }

        // SendMessage carries one argument, so owner and the double flag travel packed in an
        // object array.
        object[] param = new object[2];
        param[0] = this.ownerIndex;
        param[1] = bDouble;
        UserManagement.GetInstance().SendMessage("PullCard",param);
        touchStatus = Constants.ETouchStatus.NONE;
        this.IsPlayer = false;
        movingProcess = false;

    }

	void Update () {
        // Only single-touch input is handled; two or more fingers are ignored.
        if(Input.touchCount == 1){

            Vector3  touch_position  					= Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
            Vector2  touch_point 				 		= new Vector2(touch_position.x, touch_position.y);

            // The touch must land on this card's collider, as returned by OverlapPoint, and
            // canMoving must allow input.
            if(boxCollider == Physics2D.OverlapPoint(touch_point) && this.canMoving()){
                if( Input.GetTouch(0).phase == TouchPhase.Began ){

                    //begin holding
                    touchStatus = Constants.ETouchStatus.PRESSED;
                    startPosition = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position) ;
                    clickTime = Time.time;

                } else if( Input.GetTouch(0).phase == TouchPhase.Moved){
                } else if( Input.GetTouch(0).phase == TouchPhase.Ended){

                    // Moved phases are not tracked, so a press ends here regardless of how far the
                    // finger travelled.
                    if( touchStatus == Constants.ETouchStatus.PRESSED || touchStatus == Constants.ETouchStatus.DRAGGED){
                        endPosition = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                        deltaY = endPosition.y - this.startPosition.y;
                        delta = Vector2.Distance(endPosition, startPosition);
                        clickTime = Time.time - clickTime;
                        // A tap is a hold longer than 0 and at most 0.2 s, e.g. 0.15 s counts
                        // while 0.3 s just resets the status.
                        if(clickTime >0.0f && clickTime <= 0.2f){

                            //set status
                            touchStatus = Constants.ETouchStatus.OnTouch ;

                            // Only y changes for a tap; x and z stay at the current position.
                            TargetPosition = this.transform.position;

                            // Above the resting height means already selected, so this tap
                            // deselects and lowers the card.
                            if(transform.position.y > OriginalY){

                                TargetPosition.y = this.OriginalY;
                                UserManagement.GetInstance().RemoveSelectedCard(ownerIndex, spriteName);
                                this.PopupCard();
                                GameManagement.GetSharedInstance().ShowTipControl(false);
                                PlaySound(ESound.Tap);
                            } else {
                                UserManagement.GetInstance().SendMessage("ShowHiddenCards", spriteName);
                                // UserManagement decides whether this card may join the selection;
                                // if not, a tip and the error sound are shown.
                                if( UserManagement.GetInstance().IsSelectCard(ownerIndex, spriteName)){
                                    UserManagement.GetInstance().AddSelectedCard(ownerIndex, spriteName);
                                    TargetPosition.y = this.PopupPosition.y;
                                    this.PopupCard();
                                    GameManagement.GetSharedInstance().ShowTipControl(false);
                                    PlaySound(ESound.Tap);
                                } else {
                                    //show tip - can not be selected
                                    GameManagement.GetSharedInstance().ShowTipControl(true);
                                    touchStatus = Constants.ETouchStatus.NONE;
                                    PlaySound(ESound.Error);
                                }
                            }
                        } else {
                            touchStatus = Constants.ETouchStatus.NONE;
                        }
                    }
                }
            }
        }
	}
    /// <summary>
    /// Disables the collider so touches no longer hit it and destroys only the SpriteRenderer
    /// component, not the GameObject.
    /// </summary>
    public void Deactive(){
        if(boxCollider != null){
            boxCollider.enabled = false;
        }
        if(spriteForView != null){
            Destroy(spriteForView);
        }
    }

    /// <summary>
    /// Fetches the AudioSource on first use and stops any playing clip so the new sound starts at
    /// once.
    /// </summary>
    void PlaySound(ESound soundType){
        if( audioSource == null) {
            audioSource = GetComponent<AudioSource>();
        }

        if(audioSource.isPlaying){
            audioSource.Stop();
        }

        if(soundType == ESound.Put){
            audioSource.clip = Clips[0];
        }else if(soundType == ESound.Error){
            audioSource.clip = Clips[1];
        }else if(soundType == ESound.Tap){
            audioSource.clip = Clips[2];
        }
        audioSource.Play();
    }
}
