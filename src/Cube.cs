/*
 * Drives a cube that moves one grid unit at a time, timed by the static Ticker events.
 * Ticker_OnTick counts ticks and, when the current action's tick budget is spent, snaps the cube
 * to its target and picks the next mode by priority: tile, post-tile wait, stopper or teleport
 * wait, then fall, turn or roll. Ticker_OnEachFrame calls the chosen action with a progress ratio
 * that runs across the whole action, so every mode interpolates between prevPosition/prevRotation
 * and nextPosition/nextRotation. External code steers it through the public flags, tile methods
 * and spawn/destroy calls. The static OnGameOver event fires after a long fall or on touching
 * another Cube.
 */
using UnityEngine;

namespace Com.BriroRex.Rush 
{
    public class Cube : MonoBehaviour
    {
        /// <summary>
        /// When set, neither the long-fall check nor the collision check can trigger game over.
        /// </summary>
        [SerializeField] private bool DEBUG_NO_GAMEOVER;

        private float squareSide;
        /// <summary>
        /// Extra lift at mid-roll, half of (face diagonal minus side): for side 1, (1.414 - 1) *
        /// 0.5 ≈ 0.207, so the rolling edge clears the floor.
        /// </summary>
        private float amplitudeY; 
        public Material Material
        {
            get { return material; }
            set { material = value; }
        }

        public static event System.Action OnGameOver;

        public delegate void DoAction();

        private Material material;
        private Transform container;

        //PARAMETRAGE//
        [SerializeField] private int nbTickRoll = 2;
        [SerializeField] private int nbTickWait = 4;
        [SerializeField] private int nbTickFall = 1;
        [SerializeField] private int nbTickWaitOnTile = 2;
        [SerializeField] private int nbTickWaitAfterTile = 2;
        private GameObject alertContainer;
        [SerializeField] private int nbTickSpawn = 4;
        [SerializeField] private int nbTickDestroy = 4;
        [SerializeField] private GameObject alertPrefab;



        Vector3 vectDirecteur;
        Vector3 lastVectDirecteur;
        Quaternion rotationDirection;
        float ratio;
        float currentRatio;

        /// <summary>
        /// Zero scale: Start applies it so nothing shows until spawn grows the cube to scale1, and
        /// destroy shrinks it back here.
        /// </summary>
        private Vector3 scale0 = new Vector3(); //next scale
        private Vector3 scale1 = new Vector3(1,1,1); //prev scale
        public bool onTile;

        /// <summary>
        /// These flags are set from outside and read in Ticker_OnTick; alreadyStopped makes a
        /// stopper cause only one wait, until ChooseActionToExecute clears it.
        /// </summary>
        public bool onStopper;
        public bool alreadyStopped;
        public bool teleported;
        public bool waitAfterTile;
        [SerializeField] int maxFallDistance = 25;
        private bool destroyed;

        /// <summary>
        /// Ticks the current action lasts, and ticks already elapsed in it.
        /// </summary>
        int nbTickCurrentAction;
        int countTick;

        [SerializeField] LayerMask levelDesignLayer;

        Vector3 prevPosition;
        Vector3 nextPosition;
        Quaternion prevRotation;
        Quaternion nextRotation;
        
        /// <summary>
        /// Consecutive ticks without floor below; landing resets it to 0.
        /// </summary>
        int countFall;

        Ray bottomRay;
        RaycastHit hitFloorInfo;

        Ray frontRay;
        RaycastHit hitFrontInfo;

        DoAction doAction;



        /// <summary>
        /// Setting this records the old value for Directions.PREVIOUS and recomputes the roll
        /// rotation. SetNextDirection writes the field directly in the DOWN and PREVIOUS cases to
        /// avoid that.
        /// </summary>
        public Vector3 VectDirecteur
        {
            get { return vectDirecteur; }
            set
            {
                lastVectDirecteur = vectDirecteur;
                vectDirecteur = value;
                UpdateRotationDirection();
            }
        }

        public bool Destroyed
        {
            get { return destroyed; }
        }

        public Vector3 NextPosition
        {
            set { nextPosition = value; }
        }

        public GameObject AlertContainer
        {
            set { alertContainer = value; }
        }

        /// <summary>
        /// Subscribes to the ticker, applies the assigned material and measures the cube's side
        /// from the renderer bounds. It defaults to moving along +X if no direction was set before
        /// Start.
        /// </summary>
        protected void Start()
        {
            Ticker.OnTick += Ticker_OnTick;
            Ticker.OnEachFrame += Ticker_OnEachFrame;

            GetComponentInChildren<MeshRenderer>().material = material;
            squareSide = GetComponentInChildren<MeshRenderer>().bounds.size.x;
            amplitudeY = (Mathf.Sqrt(squareSide * squareSide + squareSide * squareSide) - squareSide) * 0.5f;

            InitStartPositionAndRotation();

            if (VectDirecteur == new Vector3())
            {
                VectDirecteur = new Vector3(1, 0, 0);
            }
            transform.localScale = scale0;
        }


        /// <summary>
        /// An action ends on the tick where countTick reaches nbTickCurrentAction - 1. With
        /// nbTickRoll = 2, count 0 goes to 1 on one tick, and the next tick ends the roll, so it
        /// lasts two ticks. While nbTickCurrentAction is still 0, the first tick picks a mode at
        /// once.
        /// </summary>
        void Ticker_OnTick()
        {
            if (countTick >= nbTickCurrentAction - 1)
            {
                // Snapping first turns the interpolated pose into the exact target, which then
                // becomes the start pose of the next action.
                SnapOnGrid();
                UpdatePreviousPositionAndRotation();

                if (onTile)
                {
                    SetModeWaitOnTile();
                }
                else if (waitAfterTile && CheckBottom(1))
                {
                    SetModeWaitAfterTile();
                }
                else if (onStopper && !alreadyStopped || teleported)
                {
                    SetModeWait();
                }
                else
                {
                    ChooseActionToExecute();
                }
                countTick = 0;
            }
            else
            {
                countTick++;
            }

        }

        /// <summary>
        /// currentRatio spans the whole action: with 2 ticks, countTick 1 and ratio 0.5, it is (0.5
        /// + 1) / 2 = 0.75.
        /// </summary>
        void Ticker_OnEachFrame(float pRatio)
        {
            Debug.DrawRay(transform.position, VectDirecteur * 2, Color.yellow);
            ratio = pRatio;
            currentRatio = (ratio + countTick) / nbTickCurrentAction;

            if (doAction != null && ratio <= 1)
            {
                doAction();
            }

        }



        void SetModeVoid()
        {
            doAction = new DoAction(DoActionVoid);
        }

        void DoActionVoid()
        {

        }

        void SetModeWait()
        {
            doAction = new DoAction(DoActionWait);
            nbTickCurrentAction = nbTickWait;
        }

        /// <summary>
        /// Runs each frame of the wait; alreadyStopped stops the same stopper from forcing another
        /// wait when the action ends.
        /// </summary>
        void DoActionWait()
        {
            onStopper = false;
            alreadyStopped = true;
            teleported = false;
        }


        void SetModeWaitOnTile()
        {
            doAction = new DoAction(DoActionWaitOnTile);
            nbTickCurrentAction = nbTickWaitOnTile;
        }

        void DoActionWaitOnTile()
        {

        }

        void SetModeWaitAfterTile()
        {
            doAction = new DoAction(DoActionWaitAfterTile);
            nbTickCurrentAction = nbTickWaitAfterTile;
        }

        void DoActionWaitAfterTile()
        {
            // Clears the flag in the last tick of this wait, so the next decision skips the
            // post-tile wait.
            if (countTick == nbTickWaitAfterTile - 1)
            {
                waitAfterTile = false;
            }
        }


        void SetModeRoll()
        {
            doAction = new DoAction(DoActionRoll);
            nbTickCurrentAction = nbTickRoll;
            // Sets the target one unit along the direction and rotates a quarter turn over the
            // front edge.
            UpdateNextPositionAndRotation();
        }

        void DoActionRoll()
        {
            transform.position = Vector3.Lerp(prevPosition, nextPosition, currentRatio);
            transform.rotation = Quaternion.Lerp(prevRotation, nextRotation, currentRatio);
            // sin(π·ratio) is 0 at both ends and peaks at 0.5, so the cube rises in an arc and
            // lands back on the grid height.
            transform.position += new Vector3(0, amplitudeY * Mathf.Sin(currentRatio * Mathf.PI), 0);
        }



        void SetModeFall()
        {

            // Game over needs more than two consecutive falls and no floor within maxFallDistance
            // below.
            if (!DEBUG_NO_GAMEOVER && countFall > 2 && !CheckBottom(maxFallDistance))
            {
                SetModeGameOver();
                return;
            }

            doAction = new DoAction(DoActionFall);
            nbTickCurrentAction = nbTickFall;
            // Points straight down without rotation, so the cube drops one unit without turning.
            SetNextDirection(Directions.DOWN);
            UpdateNextPositionAndRotation();
        }


        void DoActionFall()
        {
            transform.position = Vector3.Lerp(prevPosition, nextPosition, currentRatio);
        }

        public void SetModeSpawn()
        {
            doAction = new DoAction(DoActionSpawn);
            nbTickCurrentAction = nbTickSpawn;
            UpdateNextPositionAndRotation();
        }

        void DoActionSpawn()
        {
            transform.localScale = Vector3.Lerp(scale0, scale1, currentRatio);
            // Grows in place while rising from half a unit below its start position.
            transform.position = Vector3.Lerp(prevPosition + new Vector3(0, -.5f, 0), prevPosition, currentRatio);
        }

        public void SetModeDestroy()
        {
            doAction = new DoAction(DoActionDestroy);
            // The extra tick lets countTick reach nbTickDestroy before Ticker_OnTick resets it, so
            // DoActionDestroy gets frames where it can destroy the object.
            nbTickCurrentAction = nbTickDestroy + 1;

            destroyed = true;
        }

        void DoActionDestroy()
        {
            transform.localScale = Vector3.Lerp(new Vector3(1.6f, 1.6f, 1.6f), scale0, currentRatio);
            transform.position = Vector3.Lerp(nextPosition, nextPosition + new Vector3(0, -.3f, 0), currentRatio);

            if (countTick == nbTickDestroy)
            {
                Destroy(gameObject);
            }
        }


        void SetModeGameOver()
        {
            doAction = new DoAction(DoActionGameOver);

            // The alert is only spawned when something listens to OnGameOver. alertContainer must
            // have been given through AlertContainer.
            if(OnGameOver != null)
            {
                
                OnGameOver();
                Instantiate(alertPrefab, transform.position +  new Vector3(0,1.5f,0), Camera.main.transform.rotation,alertContainer.transform);
            }

        }

        void DoActionGameOver()
        {
        }

        /// <summary>
        /// Order of checks: no floor means fall, a wall ahead means turn right and wait one wait
        /// duration, otherwise roll forward.
        /// </summary>
        void ChooseActionToExecute()
        {
            alreadyStopped = false;

            if (!CheckBottom())
            {
                countFall++;
                SetModeFall();
            }
            else
            {
                countFall = 0;
                //Rotation in prioritary
                if (CheckFrontAndTurnRight())
                {
                    SetModeWait();
                }
                else
                {
                    SetModeRoll();
                }
            }

            if (countFall > 0)
            {
                // After a fall's target is computed with the down vector, this restores the
                // heading from before the fall, so the cube carries on the same way once it lands.
                SetNextDirection(Directions.PREVIOUS);
            }
        }

        /// <summary>
        /// pNbTick replaces the length of the current action. As long as onTile stays true, each
        /// action end starts another wait on the tile.
        /// </summary>
        public void EnteringTile(int pNbTick)
        {
            waitAfterTile = false;
            onTile = true;
            nbTickCurrentAction = pNbTick;
        }

        /// <summary>
        /// SnapOnGrid uses this nextPosition at the end of the current action, so the cube lands
        /// there. If there is floor below it, it then waits nbTickWaitAfterTile ticks.
        /// </summary>
        public void LeavingTile(Vector3 pNextPosition)
        {
            onTile = false;
            nextPosition = pNextPosition;

            waitAfterTile = true;
        }

        public  void SetNextDirection(Directions pDirection)
        {
            switch (pDirection)
            {
                case Directions.RIGHT:
                    lastVectDirecteur = VectDirecteur;
                    // Crossing with down turns a right angle about the vertical: (1,0,0) ×
                    // (0,-1,0) = (0,0,-1).
                    VectDirecteur = Vector3.Cross(VectDirecteur, Vector3.down).normalized;
                    break;
                case Directions.LEFT:
                    lastVectDirecteur = VectDirecteur;
                    VectDirecteur = Vector3.Cross(VectDirecteur, Vector3.up).normalized;
                    break;
                case Directions.BACKWARD:
                    lastVectDirecteur = VectDirecteur;
                    VectDirecteur *= -1;
                    break;
                case Directions.DOWN:
                    lastVectDirecteur = VectDirecteur;
                    vectDirecteur = new Vector3(0, -1, 0);
                    // Identity rotation, so the fall keeps the cube's orientation.
                    UpdateRotationDirection(false);
                    break;
                case Directions.PREVIOUS:
                    // Returns to the saved heading without overwriting lastVectDirecteur.
                    vectDirecteur = lastVectDirecteur;
                    UpdateRotationDirection();
                    break;
            }
        }

        void UpdatePreviousPositionAndRotation()
        {
            prevPosition = nextPosition;
            prevRotation = nextRotation;
        }

        void UpdateRotationDirection(bool pRotate = true)
        {
            // The rotation that carries the heading onto down is the quarter turn of a cube
            // tipping over its leading edge. FromToRotation of a vector onto itself is identity.
            rotationDirection = pRotate ? Quaternion.FromToRotation(vectDirecteur, Vector3.down)
                : Quaternion.FromToRotation(vectDirecteur, vectDirecteur);
        }

        void UpdateNextPositionAndRotation(Vector3? pNextPosition = null)
        {
            nextPosition = prevPosition + vectDirecteur;
            // The rotation is applied on the left, which means it is taken in world space on top
            // of the previous orientation.
            nextRotation = rotationDirection * prevRotation;
        }

        void SnapOnGrid()
        {
            transform.position = nextPosition;
            transform.rotation = nextRotation;
        }

        void InitStartPositionAndRotation()
        {
            prevPosition = transform.position;
            prevRotation = transform.rotation;
            nextPosition = transform.position;
            nextRotation = transform.rotation;
        }

        /// <summary>
        /// Touching any collider that carries a Cube triggers game over for this cube.
        /// </summary>
        private void OnTriggerEnter(Collider pCollider)
        {
            if (!DEBUG_NO_GAMEOVER)
            {

                if (pCollider.GetComponent<Cube>() != null)
                {
                    SetModeGameOver();
                }
            }
        }

        bool CheckFront()
        {
            frontRay = new Ray(transform.position, VectDirecteur.normalized);
            // Casts one unit along the heading, against level-design layers only.
            return Physics.Raycast(frontRay, out hitFrontInfo, 1, levelDesignLayer);
        }

        /// <summary>
        /// Keeps turning right, checking each new heading, until the front is clear. It returns
        /// true if at least one turn happened.
        /// </summary>
        bool CheckFrontAndTurnRight()
        {
            if (CheckFront())
            {
                SetNextDirection(Directions.RIGHT);
                CheckFrontAndTurnRight();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Casts from the cube's center straight down, one unit by default, against level-design
        /// layers only.
        /// </summary>
        bool CheckBottom(int pRayDistance = 1)
        {
            bottomRay = new Ray(transform.position, Vector3.down);
            return Physics.Raycast(bottomRay, out hitFloorInfo, pRayDistance, levelDesignLayer);
        }

        private void OnDestroy()
        {

            // Unsubscribing keeps the static ticker events from calling into a destroyed object.
            Ticker.OnTick -= Ticker_OnTick;
            Ticker.OnEachFrame -= Ticker_OnEachFrame;

        }


    }

}
