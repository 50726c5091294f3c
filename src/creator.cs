/*
 * Runs a dice scene: it spawns copies of a die prefab, throws them, reads each die's face with
 * rays after a delay, and writes the sum to a score text. A roll goes randomroller, then
 * rollthedice, then createRollTimer. Update later sees the timer expire and calls checkPostions,
 * which may show the sum, re-arm the timer or throw again. Update also plays one delayed sound
 * queued through setMainTimer, turns device shakes into forces on the dice, pans and zooms the
 * camera by touch, and handles taps on the plus, minus, shake and bounce controls. Dice are found
 * each time by scanning all scene objects for the prefab name plus "(Clone)", a rule shared by
 * every loop over dice.
 */
using UnityEngine;

[System.Serializable]
public class creator : MonoBehaviour {
    public GameObject Dienewpref;
    public float spacing;
    public  int number;
    public  Camera cam;
    public GameObject lookat;
    public GameObject lookatimpressum;
    public GameObject lookatgame;
    public GameObject CameraGameSource;
    public GameObject CameraImpressSource;
    public GameObject shadowpref;
    public int tester;
    private GameObject shadowclone;
    public int ab;
    /// <summary>
    /// Sum of the faces read by the last checkPostions pass; dice whose face could not be read add
    /// nothing.
    /// </summary>
    public int diceresult;
    public GameObject scorer;
    public float creatorareasize;
    public Vector3 eulerAngleVelocity = new Vector3(0, 100, 0);
    /// <summary>
    /// Whole-second timestamp of when the result check was armed, or -1 while no check is pending.
    /// </summary>
    public int rolltimerstartedat = -1;
    public int rolltimer = -1;
    /// <summary>
    /// Counts consecutive checks that found a die with no readable face; checkPostions shows "xx"
    /// at 2 and may throw again at 3.
    /// </summary>
    public int rolltimerrun;
    public int movebacktimerstartedat = -1;
    public int movebacktimer = -1;
    /// <summary>
    /// Seconds the mouse button has been held in the current press; a release counts as a tap only
    /// below 1 second.
    /// </summary>
    public float gesamtclickzeit = 0.0f;
    private RaycastHit hit;
    private Ray ray;
    /// <summary>
    /// True for rolls started by randomroller; a shake clears it so checkPostions will not throw
    /// the dice again on its own.
    /// </summary>
    public bool autoplaymode = true;
    public float abstand;
    public float mouse1beganx;
    public float mouse1begany;
    public float touch1beganx;
    public float touch1begany;
    public float touch2beganx;
    public float touch2begany;
    public float touch1endx;
    public float touch1endy;
    public float touch2endx;
    public float touch2endy;
    public float lastmovx;
    public float lastmovy;
    /// <summary>
    /// Set from 1 to 2 the first time the camera pans past x 3.8.
    /// </summary>
    public int gamemode;
    public int gamereached;
    public int impressreached;
    public float lastaccelx;
    public float lastaccely;
    public float xvel;
    public float yvel;
    
    public float enterpos1x;
    public float enterpos1y;
    public float entervel1x;
    public float entervel1y;
    public float enterpos2x;
    public float enterpos2y;
    public float entervel2x;
    public float entervel2y;
    public float enterpos3x;
    public float enterpos3y;
    public float entervel3x;
    public float entervel3y;
    public float enterpos4x;
    public float enterpos4y;
    public float entervel4x;
    public float entervel4y;

    public GameObject bouncetext;
    /// <summary>
    /// bouncemode is the state of the current throw, while bounceswitch is the user's setting. A
    /// tap can clear bouncemode to let the dice settle, and the next throw restores it from
    /// bounceswitch.
    /// </summary>
    public bool bouncemode;
    public bool bounceswitch;
    public PhysicMaterial dieMaterial;
    public PhysicMaterial bounceMaterial;
    
    public int touchmode = 1;
    /// <summary>
    /// Upper limit for addone; Start lowers it to 4 on older devices.
    /// </summary>
    public int maxnumber = 6;
    public bool shaking = true;
    public GameObject shakeallowedtext;
    private float speed = 10.0f;
    /// <summary>
    /// Scales pixel deltas to world units, so a 100 pixel drag moves the camera 1 unit.
    /// </summary>
    private float speedtouchmove = 0.01f;
    private Vector3 movement = Vector3.zero;
    private Vector3 movementlookat = Vector3.zero;

    public AudioSource speaker1;
    public AudioSource speaker2;
    public AudioSource speaker3;
    public AudioSource speaker4;
    public AudioSource speaker5;
    public AudioSource speaker6;
    public AudioSource speaker7;

    /// <summary>
    /// One pending delayed sound: start time, delay, which speaker to play (1, 2 and 3 map to
    /// speaker3, speaker4 and speaker7), and whether it is still armed.
    /// </summary>
    public float mainTimerStart;
    public float mainTimerTime;
    public int mainTimerFunction;
    public bool mainTimerActive;


    public virtual void  Start () {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // The iPhone, iPhone 3G and first two iPod touch generations get at most 4 dice and start
        // with shaking off.
        if ( iPhoneSettings.generation==iPhoneGeneration.iPhone ||  iPhoneSettings.generation==iPhoneGeneration.iPhone3G ||  iPhoneSettings.generation==iPhoneGeneration.iPodTouch1Gen ||  iPhoneSettings.generation==iPhoneGeneration.iPodTouch2Gen ) {
            this.maxnumber = 4;
            this.shaking = false;
            ( (TextMesh) shakeallowedtext.GetComponent(typeof(TextMesh)) ).text = "Shaking off";
        }
        this.speaker4.Play();
        // The current tilt becomes the baseline for the first Update, so the tilt the device is
        // held at when the scene starts does not read as a shake.
        this.lastaccelx = Input.acceleration.x;
        this.lastaccely = Input.acceleration.y;
        this.randomroller();
    }

    public virtual void  FixedUpdate() {
        // Escape quits on Android and elsewhere only leaves full screen.
        if ( Input.GetKey(KeyCode.Escape) ) {
            if ( Application.platform == RuntimePlatform.Android ){
                Application.Quit();
            } else {
                Screen.fullScreen = false;
            }
        }
    }   
    
    public virtual void killspeakers() {
        // Disarming the timer also cancels a delayed sound that has not started yet, in addition
        // to stopping sounds already playing.
        this.mainTimerActive = false;
        this.speaker3.Stop();
        this.speaker4.Stop();
        this.speaker7.Stop();
    }
    
    public virtual void setMainTimer( float runfortime, int do_function ) {
        this.mainTimerStart = Time.realtimeSinceStartup;
        this.mainTimerTime = runfortime;
        this.mainTimerFunction = do_function;
        this.mainTimerActive = true;
    }
    
    public virtual void Update()
    {
        // Movement is rebuilt from zero each frame, so only this frame's touch input moves the
        // camera.
        speed = 10.0f;
        speedtouchmove = 0.01f;
        movement = Vector3.zero;
        movementlookat = Vector3.zero;
        
        // The sound fires once, after a delay measured in real time; clearing mainTimerActive
        // first keeps it from playing again on later frames.
        if ( this.mainTimerTime > 0 ) {
            if ( this.mainTimerStart + this.mainTimerTime < Time.realtimeSinceStartup && this.mainTimerActive ) {
                this.mainTimerActive = false;
                if ( this.mainTimerFunction == 1 ) {
                    this.speaker3.Play();
                }
                if ( this.mainTimerFunction == 2 ) {
                    this.speaker4.Play();
                }
                if ( this.mainTimerFunction == 3 ) {
                    this.speaker7.Play();
                }
            }
        }
        
         if ( shaking ) {
            xvel = 0;
            // A shake needs a tilt change that is large for the frame time. At deltaTime 0.02 the
            // change must exceed 0.25. A change of 0.3 gives 60, which is clamped to 30 and then
            // times 0.02 gives 0.6. That value is multiplied by a random 200 to 299 to form the
            // push.
            if ((Mathf.Abs(Input.acceleration.x-lastaccelx))*100*Time.deltaTime>0.5f){
                // Only a reading that falls while already negative, or rises while above -0.2,
                // becomes a push.
                if ( ( Input.acceleration.x<0 && Input.acceleration.x < lastaccelx ) || ( Input.acceleration.x>-0.2f && Input.acceleration.x > lastaccelx ) ) {
                    xvel = ((Input.acceleration.x-lastaccelx)*200);
                    if ( xvel>30)
                        xvel = 30;
                    if ( xvel<-30)
                        xvel = -30;
                    xvel *= Time.deltaTime;
                }
            }
            yvel = 0;
            if ((Mathf.Abs(Input.acceleration.y-lastaccely))*100*Time.deltaTime>0.5f){
                if ( ( Input.acceleration.y<0 && Input.acceleration.y < lastaccely ) || ( Input.acceleration.y>-0.2f && Input.acceleration.y > lastaccely) ) {
                    // The y tilt change is negated before it is used as the push along z.
                    yvel = -((Input.acceleration.y-lastaccely)*200);
                    if ( yvel>30)
                        yvel = 30;
                    if ( yvel<-30)
                        yvel = -30;
                    yvel *= Time.deltaTime;
                }
            }
            if ( xvel != 0 || yvel != 0 ){
                GameObject[] all;
                
                all = (GameObject[]) UnityEngine.Object.FindObjectsOfType(typeof(GameObject));
                for (int x = 0, y = all.Length ; x < y; x++) {
                    // Dice are recognised by the name Unity gives to instantiated copies of the
                    // prefab.
                    if ( all[x].name == Dienewpref.name+"(Clone)" ) {
                        all[x].rigidbody.AddForce(xvel*Random.Range(200, 300), 0, yvel*Random.Range(200, 300));
                    }
                }
                // A shake restarts the result check from its first attempt.
                this.rolltimerrun = 0;
                this.createRollTimer(2);
                this.autoplaymode = false;
                this.shakeit();
            }
            // The baseline updates every frame, so a shake is a change between consecutive frames,
            // not a change from the starting tilt.
            this.lastaccelx = Input.acceleration.x;
            this.lastaccely = Input.acceleration.y;
        }
        
        if ( Input.touches.Length == 1 ) {
            if ( Input.touches[0].phase == TouchPhase.Began ) {
                this.touchmode = 1;
                this.touch1beganx = Input.touches[0].position.x;
                this.touch1begany = Input.touches[0].position.y;
                this.lastmovx = 0;
                this.lastmovy = 0;
            } else if ( Input.touches[0].phase == TouchPhase.Moved ) {
                // Returning to one finger after a pinch re-anchors the drag at the current
                // position. Without this, the camera would jump by the distance the finger moved
                // during the pinch.
                if ( this.touchmode == 2 ) {
                    this.touch1beganx = Input.touches[0].position.x;
                    this.touch1begany = Input.touches[0].position.y;
                    this.lastmovx = 0;
                    this.lastmovy = 0;
                    this.touchmode = 1;
                }
                    float movx = Input.touches[0].position.x-this.touch1beganx;
                    float movy = Input.touches[0].position.y-this.touch1begany;
                    // Only the change since the last frame is applied, because movement is cleared
                    // each frame.
                    float changex = movx-this.lastmovx;
                    float changey = movy-this.lastmovy;
                    // The camera moves opposite to the finger. A horizontal drag pans both the
                    // camera and the look target. A vertical drag moves the camera along y and z
                    // by the same amount.
                    movement.x = movement.x-changex;
                    movementlookat.x = movementlookat.x-changex;
                    movement.y = movement.y-changey;
                    movement.z = movement.z-changey;
                    this.lastmovx = movx;
                    this.lastmovy = movy;
            }
        }
        
        if ( Input.touches.Length == 2 ) {
            if ( Input.touches[1].phase == TouchPhase.Began ) {
                this.touchmode = 2;
                this.touch1beganx = Input.touches[0].position.x;
                this.touch1begany = Input.touches[0].position.y;
                this.touch2beganx = Input.touches[1].position.x;
                this.touch2begany = Input.touches[1].position.y;
            } else if ( Input.touches[1].phase == TouchPhase.Moved ) {
                float vec1 = Vector2.Distance(new Vector2(this.touch1beganx,this.touch1begany), new Vector2(this.touch2beganx,this.touch2begany));
                float vec2 = Vector2.Distance(new Vector2(Input.touches[0].position.x,Input.touches[0].position.y), new Vector2(Input.touches[1].position.x,Input.touches[1].position.y));
                // Pinch works as old distance minus new distance, so spreading the fingers by 50
                // pixels gives -50 and moves the camera down 0.5 units. The anchors are then
                // reset, so each frame measures only its own change.
                float vecd = vec1-vec2;
                movement.y = vecd;
                this.touch1beganx = Input.touches[0].position.x;
                this.touch1begany = Input.touches[0].position.y;
                this.touch2beganx = Input.touches[1].position.x;
                this.touch2begany = Input.touches[1].position.y;
                
                
            }
        }
        
        // Bounds test the camera position before the move, so the camera can overshoot a bound by
        // one frame's step. Allowed range: x from -0.1 to 4.5, y from 5.1 to 10.86, z from -6.9 to
        // -1.0.
        if ( movement.x > 0 ) {
            if ( cam.transform.position.x > 4.5f ){
                movement.x = 0; 
                movementlookat.x = 0;
            }
            if ( gamemode == 1 ){
                if ( cam.transform.position.x > 3.8f  ){
                    movement.x = 0; 
                    movementlookat.x = 0;
                    gamemode = 2;
                }
            }
        }
        
        if ( movement.x < 0 ) {
            if ( cam.transform.position.x < -0.1f ){
                movement.x = 0; 
                movementlookat.x = 0;
            }
        }
        
        if ( movement.y < 0 ) {
            if ( cam.transform.position.y < 5.1f )
                movement.y = 0;
        }
        if ( movement.y > 0 ) {
            if ( cam.transform.position.y > 10.86f )
                movement.y = 0;
        }
        
        // Reaching a z bound also cancels y, because vertical drags move y and z together.
        if ( movement.z > 0 ) {
            if ( cam.transform.position.z > -1.0f ){
                movement.z = 0;
                movement.y = 0;
            }
        }
        if ( movement.z < 0 ) {
            if ( cam.transform.position.z < -6.9f ){
                movement.z = 0;
                movement.y = 0;
            }
        }
        
        cam.transform.Translate(movement*speedtouchmove, Space.World);
        lookat.transform.Translate(movementlookat*speedtouchmove, Space.World);
        // Re-aiming after both moves keeps the camera pointed at the target while panning.
        cam.transform.LookAt(lookat.transform);
        
        float distx;
        float disty;
        if ( Input.GetMouseButtonUp(0) ) {
            distx = Mathf.Abs(this.mouse1beganx-Input.mousePosition.x);
            disty = Mathf.Abs(this.mouse1begany-Input.mousePosition.y);
            // A tap is a release within 1 second of the press, with the pointer moved less than 20
            // pixels on each axis; longer or wider gestures only drag the camera.
            if ( this.gesamtclickzeit < 1.0f && distx < 20.0f && disty < 20.0f ) {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                bool itwasonacontrol = false;
                RaycastHit[] hits;
                // Only the first control found in the hit list is handled, and then the loop
                // stops.
                hits = Physics.RaycastAll(ray, 30);
                for(int i = 0; i < hits.Length; i++) {
                  RaycastHit hit = hits[i];
                  if(hit.collider.name == "plustext") {
                       this.addone();
                       itwasonacontrol = true;
                       break;
                  } else if ( hit.collider.name == "minustext") {
                       this.killone();
                       itwasonacontrol = true;
                       break;
                  } else if ( hit.collider.name == "shakeallowedtext" ) {
                        itwasonacontrol = true;
                       if ( this.shaking ){
                            this.shaking = false;
                            ( (TextMesh) shakeallowedtext.GetComponent(typeof(TextMesh)) ).text = "Shaking Off";
                            //Clear if is playing
                            this.killspeakers();
                            // Turning shaking off plays speaker6 now, then 2 seconds later
                            // speaker3 or speaker4 depending on the bounce setting. Turning it on
                            // plays speaker5, then speaker7.
                            this.speaker6.Play();
                            if ( this.bounceswitch == false )   {
                                this.setMainTimer(2.0f,1);
                                } else {
                                    this.setMainTimer(2.0f,2);
                            }
                       } else {
                            this.shaking = true;
                            ( (TextMesh) shakeallowedtext.GetComponent(typeof(TextMesh)) ).text = "Shaking On";
                            this.killspeakers();
                            this.speaker5.Play();
                            this.setMainTimer(2.0f,3);
                       }
                  } else if ( hit.collider.name == "bouncetext" ) {
                      itwasonacontrol = true;
                       if ( this.bounceswitch ){
                            ( (TextMesh) bouncetext.GetComponent(typeof(TextMesh)) ).text = "Bouncemode Off";
                            this.bouncemode = false;
                            this.bounceswitch = false;
                            this.killspeakers();
                            this.speaker2.Play();
                            this.setMainTimer(2.0f,1);
                            // Turning bounce off gives the existing dice the normal material so
                            // they settle where they are.
                            GameObject[] all;
                
                            all = (GameObject[]) UnityEngine.Object.FindObjectsOfType(typeof(GameObject));
                            for (int x = 0, y = all.Length ; x < y; x++) {
                                if ( all[x].name == Dienewpref.name+"(Clone)" ) {
                                    all[x].collider.material = dieMaterial;
                                }
                            }
                            
                       } else {
                            ( (TextMesh) bouncetext.GetComponent(typeof(TextMesh)) ).text = "Bouncemode On";
                            this.bouncemode = true;
                            this.bounceswitch = true;
                            this.killspeakers();
                            this.speaker1.Play();
                            this.setMainTimer(2.0f,2);
                            // Turning bounce on throws a fresh set, because rollthedice gives new
                            // dice the bounce material.
                            this.destroy();
                            this.randomroller();
                       }
                       break;
                  }
                }
                // A tap on any other collider: in bounce mode it stops the bouncing and arms the
                // result check; otherwise it throws again and re-enters bounce mode if the setting
                // is on.
                if ( hits.Length > 0 && !itwasonacontrol ){
                    if ( this.bouncemode == true ){
                        GameObject[] all;
                        
                        all = (GameObject[]) UnityEngine.Object.FindObjectsOfType(typeof(GameObject));
                        for (int x = 0, y = all.Length ; x < y; x++) {
                            if ( all[x].name == Dienewpref.name+"(Clone)" ) {
                                all[x].collider.material = dieMaterial;
                            }
                        }
                        this.bouncemode = false; 
                        this.rolltimerrun = 0;
                        this.createRollTimer(2);
                    } else {
                        if ( this.bounceswitch == true ) this.bouncemode = true; 
                        this.destroy();
                        this.randomroller();
                    }
                }
            }
            // Reset on every release, so the next press starts timing from zero.
            this.gesamtclickzeit = 0;
        } 
        // The press position is stored on the frame the button goes down; the release branch above
        // reads it on a later frame.
        if ( Input.GetMouseButtonDown(0) ) {
            this.mouse1beganx = Input.mousePosition.x;
            this.mouse1begany = Input.mousePosition.y;
        }
        if ( Input.GetMouseButton(0) ) {
            this.gesamtclickzeit += Time.deltaTime;
        }
        
        if ( rolltimerstartedat != -1 ) {
            // Timestamps are whole seconds, so a 2 second timer fires between just over 1 and 2
            // seconds after it was set. For example, a timer set at 7.8 stores 7 and fires after
            // 9.0.
            if ( Time.realtimeSinceStartup > (rolltimerstartedat+rolltimer) ) {
                rolltimerstartedat = -1;
                this.checkPostions();
                    //Call the checker for the results
            }
        }
        
        // Set by shakeit; returns to -1 once its time has passed.
        if ( movebacktimerstartedat != -1 ) {
            if ( Time.realtimeSinceStartup > (movebacktimerstartedat+movebacktimer) ) {
                movebacktimerstartedat = -1;
            }
        }
    }
    
    public virtual void shakeit() {
        movebacktimer = 1;
        movebacktimerstartedat = (int)Time.realtimeSinceStartup;
    }
    
    /// <summary>
    /// Casts rays from each die's centre along its six local axes, looking for the collider named
    /// eyechecker. The axis that hits sets the face: forward 2, back 5, up 4, down 3, right 1, left
    /// 6. A later axis in this order overrides an earlier one, and a die with no hit is counted as
    /// undecided.
    /// </summary>
    public virtual void checkPostions() {
        bool diceislying = false;
        GameObject[] all;
        this.diceresult = 0;
        all = (GameObject[]) UnityEngine.Object.FindObjectsOfType(typeof(GameObject));
        for (int x = 0, y = all.Length ; x < y; x++) {
            if ( all[x].name == Dienewpref.name+"(Clone)" ) {
                Vector3 forward = all[x].transform.TransformDirection(Vector3.forward);
                Vector3 up = all[x].transform.TransformDirection(Vector3.up);
                Vector3 right = all[x].transform.TransformDirection(Vector3.right);
                Vector3 back = all[x].transform.TransformDirection(Vector3.back);
                Vector3 down = all[x].transform.TransformDirection(Vector3.down);
                Vector3 left = all[x].transform.TransformDirection(Vector3.left);
                int eyearround = 0;
                RaycastHit[] hits;
                hits = Physics.RaycastAll(all[x].transform.position, forward, 30);
                for(int i = 0; i < hits.Length; i++) {
                  RaycastHit hit = hits[i];
                  if(hit.collider.name == "eyechecker") {
                        eyearround = 2;
                  }
                }
                hits = Physics.RaycastAll(all[x].transform.position, back, 30);
                for(int i = 0; i < hits.Length; i++) {
                  RaycastHit hit = hits[i];
                  if(hit.collider.name == "eyechecker") {
                        eyearround = 5;
                  }
                }
                hits = Physics.RaycastAll(all[x].transform.position, up, 30);
                for(int i = 0; i < hits.Length; i++) {
                  RaycastHit hit = hits[i];
                  if(hit.collider.name == "eyechecker") { 
                        eyearround = 4;
                  }
                }
                hits = Physics.RaycastAll(all[x].transform.position, down, 30);
                for(int i = 0; i < hits.Length; i++) {
                  RaycastHit hit = hits[i];
                  if(hit.collider.name == "eyechecker") {
                        eyearround = 3;
                  }
                }
                hits = Physics.RaycastAll(all[x].transform.position, right, 30);
                for(int i = 0; i < hits.Length; i++) {
                  RaycastHit hit = hits[i];
                  if(hit.collider.name == "eyechecker") {
                        eyearround = 1;
                  }
                }
                hits = Physics.RaycastAll(all[x].transform.position, left, 30);
                for(int i = 0; i < hits.Length; i++) {
                  RaycastHit hit = hits[i];
                  if(hit.collider.name == "eyechecker") {
                        eyearround = 6;
                  }
                }
                if ( eyearround == 0 ) {
                    diceislying = true;
                } else {
                    // With no dice at all, nothing is undecided and the score shows 0.
                    this.diceresult = diceresult + eyearround;
                }
            }
        }
        // On the first and second undecided checks the timer is re-armed. The third check shows
        // "xx" and re-arms once more. On the fourth, an automatic throw outside bounce mode is
        // thrown again; otherwise no further check is armed and "xx" stays.
        if ( diceislying ) {
            if ( this.rolltimerrun == 2 ) {
                ( (TextMesh) scorer.GetComponent(typeof(TextMesh)) ).text = "xx";
            }
            if ( this.rolltimerrun == 3 ) {
                if ( this.autoplaymode && !this.bouncemode ) {
                    this.rolltimerrun = 0;
                    this.destroy();
                    this.randomroller();
                    if ( this.bounceswitch ) this.bouncemode = true;
                }
            } else {
                this.rolltimerrun++;
                this.createRollTimer(2);
            }
        } else {
            // A full read resets the retry count before showing the sum.
            this.rolltimerrun = 0;
            ( (TextMesh) scorer.GetComponent(typeof(TextMesh)) ).text = this.diceresult.ToString();
        }
    }
    
    /// <summary>
    /// The boxed argument is unboxed to int, so it must be an int; every caller here passes 2.
    /// </summary>
    public virtual void createRollTimer( object t ){
        this.rolltimerstartedat = (int)Time.realtimeSinceStartup;
        this.rolltimer = (int) t;
    }
    
    /// <summary>
    /// Unity defers Object.Destroy to the end of the frame, so dice thrown right afterwards briefly
    /// share the scene with the old ones under the same name.
    /// </summary>
    public virtual void destroy() {
        GameObject[] all;
        
        all = (GameObject[]) UnityEngine.Object.FindObjectsOfType(typeof(GameObject));
        for (int x = 0, y = all.Length ; x < y; x++) {
            if ( all[x].name == Dienewpref.name+"(Clone)" ) {
                UnityEngine.Object.Destroy( all[x] );
            }
        }
    }
    
    public virtual void randomroller() {
        // Every throw started here counts as automatic, which lets checkPostions throw undecided
        // dice again.
        this.autoplaymode = true;
        // Int Random.Range excludes the upper bound, giving 1 to 4, one case per start corner.
        int randomroll = Random.Range(1,5);
        switch (randomroll){
            case 1:
                this.rollthedice( -1.25f, -1.75f, 0.8f,-0.8f);
                break;
            case 2:
                this.rollthedice( 1.1f, -1.75f, -0.8f, -0.8f);
                break;
            case 3:
                this.rollthedice( 1.1f, 1.25f, -0.8f, 0.8f);
                break;
            case 4:
                this.rollthedice( -1.25f, 1.25f, 0.8f, 0.8f);
                break;
        }
    }
    
    public virtual void rollthedice( float startposx, float startposz, float velocityx, float velocityz ){
        
        // The score shows "00" until the first check after this throw.
        this.rolltimerrun = 0;
        ( (TextMesh) scorer.GetComponent(typeof(TextMesh)) ).text = "00";
        Debug.Log( number );
        float ax=1;
        float az=1;
        // Any number raised to 0 is 1, and Mathf.Round(1.5) gives 2, so the grid is always 2 dice
        // wide.
        this.creatorareasize = Mathf.Round(Mathf.Pow(number, 0) + 0.5f);
        // Shifts the start back by 1/abstand so the first die, at ax 1, lands on the given corner.
        // With abstand 2 and 3 dice, the offsets come out as (0,0), (0.5,0) and (0,0.5).
        startposx -= ((1/this.abstand)*(this.creatorareasize/2));
        startposz -= ((1/this.abstand)*(this.creatorareasize/2));
        
        for ( int x=0; x < number; x++ ) {
            // Each die starts between 6.0 and 6.4 high.
            Vector3 newPos = new Vector3(startposx+(ax/this.abstand), 5.9f+Random.Range(0.1f, 0.5f), startposz+(az/this.abstand));
            GameObject diething = (GameObject) Instantiate(Dienewpref, newPos, 
                 Random.rotation);
            // The second velocity argument fills the local y component; the vector is scaled by 9
            // and turned into world space by this object's rotation.
            diething.rigidbody.velocity = transform.TransformDirection(new Vector3(velocityx, velocityz, -0.01f)*9);
            if ( this.bounceswitch ) diething.collider.material = bounceMaterial;
            ax++;
            if ( ax > this.creatorareasize ) {
                ax = 1;
                az++;
            }
        }
        // Arms the first result check for this throw.
        this.createRollTimer(2);
    }
    
    public virtual void addone() {
        // Keeps the count at or below maxnumber; each change throws a fresh set of the new size.
        if ( number < this.maxnumber ) {
            number++;
            this.destroy();
            this.randomroller();
        }
    }
    
    public virtual void killone() {
        // Keeps at least one die.
        if ( number > 1 ) {
            number--;
            this.destroy();
            this.randomroller();
        }
    }

}
