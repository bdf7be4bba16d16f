/*
 * Builds the tile panel from a level's solution, keeps its per-angle counts in step with the
 * inventory, and drives play, pause, retry, win, lose and quit. At Start it counts the solution's
 * tiles by kind and right angle, destroys them, and spawns a button for each kind and angle whose
 * count is above zero. Clicking a button asks the Inventory for a preview tile; the Inventory's
 * placed and removed events then lower or raise that count and update the button text. The static
 * Ticker flags are shared state: tiles can be picked only while paused, not lost, and with no cube
 * in play.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Com.BriroRex.Rush
{
    public class Hud : MonoBehaviour
    {
        /// <summary>
        /// Raised when the player leaves the level, either from the Quit button or once the win
        /// text has been destroyed.
        /// </summary>
        public static event Action OnQuit;

        [SerializeField] private GameObject level = default;
        /// <summary>
        /// Holds the level's solution tiles; they are only counted for the panel and are destroyed
        /// at Start.
        /// </summary>
        [SerializeField] private GameObject solutionContainer = default;

        // Tiles/Cubes Containers
        [SerializeField] private GameObject playerContainer = default;
        [SerializeField] private GameObject cubeContainer = default;

        [SerializeField] private LevelManager levelManager = default;
        [SerializeField] private Inventory inventory = default;

        // Tiles Hud
        [SerializeField] private GameObject tileHudContainer = default;
        [SerializeField] private GameObject arrowGroupPrefab = default;
        [SerializeField] private GameObject conveyorGroupPrefab = default;
        [SerializeField] private GameObject splitterGroupPrefab = default;
        [SerializeField] private GameObject stopperGroupPrefab = default;

        private Camera camera;
        /// <summary>
        /// The button clicked last in GetTile; Inventory_OnTilePlaced writes the new count into its
        /// text, so a placed tile is taken to come from that button.
        /// </summary>
        private GameObject currentButton;

        // Toggle
        [SerializeField] private Toggle playPauseToggle = default;

        // Buttons
        [SerializeField] private Button retryButton = default;
        [SerializeField] private Button menuButton = default;

        [SerializeField] private GameObject winLoseText = default;

        // PausePopin 
        [SerializeField] private GameObject pausePopin = default;
        [SerializeField] private Button resumeButton = default;
        [SerializeField] private Button quitButton = default;

        // Tile Ratio Dictionary
        private List<Dictionary<float, int>> nbTileByAngleDictionaryList = new List<Dictionary<float, int>>();
        private Dictionary<float, int> nbArrowByAngleDictionary = new Dictionary<float, int>();
        private Dictionary<float, int> nbConveyorByAngleDictionary = new Dictionary<float, int>();
        private Dictionary<float, int> nbSplitterByAngleDictionary = new Dictionary<float, int>();
        private Dictionary<float, int> nbStopperByAngleDictionary = new Dictionary<float, int>();

        /// <summary>
        /// These lists run in parallel: entry i of the angle list is the Z rotation that the image
        /// at entry i got when it was created.
        /// </summary>
        private List<Image> tileImageList = new List<Image>();
        private List<float> tileImageInitalRotationZList = new List<float>();

        // Tiles Spawning Dictionary
        private List<Dictionary<float, GameObject>> tileHudDictionaryList = new List<Dictionary<float, GameObject>>();
        private Dictionary<float, GameObject> arrowTileHudDictionary = new Dictionary<float, GameObject>();
        private Dictionary<float, GameObject> conveyorTileHudDictionary = new Dictionary<float, GameObject>();
        private Dictionary<float, GameObject> splitterTileHudDictionary = new Dictionary<float, GameObject>();
        private Dictionary<float, GameObject> stopperTileHudDictionary = new Dictionary<float, GameObject>();


        private void Start()
        {
            camera = Camera.main;
            // The Inventory gets its containers only through these setters.
            inventory.PlayerContainer = playerContainer;
            inventory.CubeContainer = cubeContainer;

            menuButton.onClick.AddListener(OpenPausePopin);
            retryButton.onClick.AddListener(Retry);
            resumeButton.onClick.AddListener(Resume);
            quitButton.onClick.AddListener(Quit);

            // subscribe to levelmanager WIN to display winlosetext
            LevelManager.OnWin += LevelManager_OnWin;

            // subscribe to cube GAME OVER to display winlosetext
            Cube.OnGameOver += Cube_OnGameOver;

            Inventory.OnTilePlaced += Inventory_OnTilePlaced;
            Inventory.OnTileRemoved += Inventory_OnTileRemoved;

            playPauseToggle.onValueChanged.AddListener(PlayPauseToggle_OnValueChanged);

            // InitDictionaryLists must run first, because the other two walk the lists it fills,
            // and GenerateTileHud reads the counts that InitDictionaries sets.
            InitDictionaryLists();
            InitDictionaries();
            GenerateTileHud();
        }

        private void InitDictionaryLists()
        {
            nbTileByAngleDictionaryList.Add(nbArrowByAngleDictionary);
            nbTileByAngleDictionaryList.Add(nbConveyorByAngleDictionary);
            nbTileByAngleDictionaryList.Add(nbSplitterByAngleDictionary);
            nbTileByAngleDictionaryList.Add(nbStopperByAngleDictionary);

            tileHudDictionaryList.Add(arrowTileHudDictionary);
            tileHudDictionaryList.Add(conveyorTileHudDictionary);
            tileHudDictionaryList.Add(splitterTileHudDictionary);
            tileHudDictionaryList.Add(stopperTileHudDictionary);
        }

        private void InitDictionaries()
        {
            foreach (Dictionary<float, int> nbTileByAngleDictionary in nbTileByAngleDictionaryList)
            {
                // Each kind starts with the four right-angle keys at zero, so the increments below
                // and the lookups in GenerateTileHud find them.
                nbTileByAngleDictionary.Add(0, 0);
                nbTileByAngleDictionary.Add(90, 0);
                nbTileByAngleDictionary.Add(180, 0);
                nbTileByAngleDictionary.Add(270, 0);
            }

            // GameObject : tile instance
            foreach (Collider child in solutionContainer.GetComponentsInChildren<Collider>())
            { 
                GameObject tileToRemove = child.gameObject;
                // The increment below needs this to be one of the keys 0, 90, 180 or 270; any
                // other value makes the indexer throw.
                float angle = Tile.RightAngle(tileToRemove.transform.rotation.eulerAngles.y);

                // A collider whose tag matches none of the four kinds isn't counted, but it is
                // still destroyed below.
                switch (tileToRemove.tag)
                {
                    case "Arrow":
                        nbArrowByAngleDictionary[angle]++;
                        break;
                    case "Conveyor":
                        nbConveyorByAngleDictionary[angle]++;
                        break;
                    case "Splitter":
                        nbSplitterByAngleDictionary[angle]++;
                        break;
                    case "Stopper":
                        nbStopperByAngleDictionary[angle]++;
                        break;
                }
                Destroy(tileToRemove);
            }
        }

        private void GenerateTileHud()
        {

            foreach (Dictionary<float, int> nbTileByAngleDictionary in nbTileByAngleDictionaryList)
            {
                GameObject groupPrefab;
                TileType tileType;
                Dictionary<float, GameObject> tileHudDictionary;

                // compare nbArrowByAngleDictionary to check if this is the dictionary you want to check
                if (nbTileByAngleDictionary == nbArrowByAngleDictionary)
                {
                    groupPrefab = arrowGroupPrefab;
                    tileType = TileType.ARROW;
                    tileHudDictionary = arrowTileHudDictionary;
                }
                else if (nbTileByAngleDictionary == nbConveyorByAngleDictionary)
                {
                    groupPrefab = conveyorGroupPrefab;
                    tileType = TileType.CONVEYOR;
                    tileHudDictionary = conveyorTileHudDictionary;
                }
                else if (nbTileByAngleDictionary == nbSplitterByAngleDictionary)
                {
                    groupPrefab = splitterGroupPrefab;
                    tileType = TileType.SPLITTER;
                    tileHudDictionary = splitterTileHudDictionary;
                }
                else 
                {
                    groupPrefab = stopperGroupPrefab;
                    tileType = TileType.STOPPER;
                    tileHudDictionary = stopperTileHudDictionary;
                }
                // With the four keys the loop runs for indexes 0 to 3, giving indexAngle 0, 90,
                // 180 and 270, the same keys the dictionaries hold.
                for (int indexTileCount = 0; indexTileCount < nbTileByAngleDictionary.Count; indexTileCount++)
                {
                    int indexAngle = indexTileCount * 90;
                    float hudAngle;
                    // The icon angle swaps the axes: 0 gives 90, 90 gives (90 + 270) % 360 = 0,
                    // 180 gives 270, and 270 gives (270 + 270) % 360 = 180.
                    if (indexAngle == 90 || indexAngle == 270)
                    {
                        hudAngle = (indexAngle + 270) % 360;
                    }
                    else 
                    {
                        hudAngle = (indexAngle + 90) % 360;
                    }

                    // A kind and angle with no tile in the solution gets no button and no entry in
                    // tileHudDictionary.
                    if (nbTileByAngleDictionary[indexAngle] > 0)
                    {
                        GameObject tileGroup = Instantiate(groupPrefab, tileHudContainer.transform);
                        // The key is the tile's world angle, not the icon angle, so the inventory
                        // events can find the button from the angle they carry.
                        tileHudDictionary.Add(indexAngle, tileGroup);
                        tileGroup.GetComponentInChildren<Text>().text = nbTileByAngleDictionary[indexAngle].ToString();
                        // A fixed 33 degree offset is added here; Update adds the live camera yaw to
                        // the stored Z.
                        tileGroup.GetComponentInChildren<Image>().rectTransform.rotation = Quaternion.Euler(0, 0, hudAngle + 33f);
                        tileImageList.Add(tileGroup.GetComponentInChildren<Image>());
                        // For key 0, for example, the icon angle is 90 and the stored Z is 90 + 33
                        // = 123.
                        tileImageInitalRotationZList.Add(tileGroup.GetComponentInChildren<Image>().rectTransform.rotation.eulerAngles.z);

                        // tileType and indexAngle are declared inside the loops, so each listener
                        // keeps its own type and angle.
                        tileGroup.GetComponent<Button>().onClick.AddListener( delegate{GetTile(tileType, indexAngle);});
                    }
                }
            }
        }

        /// <summary>
        /// Asks the Inventory for a preview tile of the clicked kind and angle; nothing happens
        /// after a loss, while running, or while any cube remains.
        /// </summary>
        private void GetTile(TileType pTileType, float pRotationY)
        {
            if (Ticker.PlayerLose || !Ticker.OnPause || cubeContainer.GetComponentsInChildren<Cube>().Length > 0)
            {
                return;
            }

            currentButton = EventSystem.current.currentSelectedGameObject;
            // The count is read back from the clicked button's text, which this class always
            // writes from an int.
            int tileNumber = int.Parse(currentButton.GetComponentInChildren<Text>().text);
          
            if (tileNumber > 0)
            {
                inventory.GenerateTile(pTileType, pRotationY);
            }
        }

        /// <summary>
        /// Same gate as GetTile but without reading a button, because after a placement the count
        /// is already known to be above zero.
        /// </summary>
        private void GetLastTile(TileType pTileType, float pRotationY)
        {
            if (Ticker.PlayerLose || !Ticker.OnPause || cubeContainer.GetComponentsInChildren<Cube>().Length > 0)
            {
                return;
            }

            inventory.GenerateTile(pTileType, pRotationY);
        }

        // event of the number of tiles left available on Hud
        private void Inventory_OnTilePlaced(TileType pTileType, float pRotationY)
        {
            // Each case lowers the count for the placed angle and shows it on currentButton; while
            // some remain, a new preview of the same kind and angle is spawned, so tiles can be
            // placed one after another. For two arrows at 90, a click gives a preview, the first
            // placement leaves 1 and a new preview, and the second leaves 0 and no preview.
            switch (pTileType)
            {
                case TileType.ARROW :
                    nbArrowByAngleDictionary[pRotationY]--;
                    currentButton.GetComponentInChildren<Text>().text = nbArrowByAngleDictionary[pRotationY].ToString();
                    if (nbArrowByAngleDictionary[pRotationY] > 0)
                    {
                        GetLastTile(pTileType, pRotationY);
                    }
                    break;
                case TileType.CONVEYOR :
                    nbConveyorByAngleDictionary[pRotationY]--;
                    currentButton.GetComponentInChildren<Text>().text = nbConveyorByAngleDictionary[pRotationY].ToString();
                    if (nbConveyorByAngleDictionary[pRotationY] > 0)
                    {
                        GetLastTile(pTileType, pRotationY);
                    }
                    break;
                case TileType.SPLITTER :
                    nbSplitterByAngleDictionary[pRotationY]--;
                    currentButton.GetComponentInChildren<Text>().text = nbSplitterByAngleDictionary[pRotationY].ToString();
                    if (nbSplitterByAngleDictionary[pRotationY] > 0)
                    {
                        GetLastTile(pTileType, pRotationY);
                    }
                    break;
                case TileType.STOPPER :
                    nbStopperByAngleDictionary[pRotationY]--;
                    currentButton.GetComponentInChildren<Text>().text = nbStopperByAngleDictionary[pRotationY].ToString();
                    if (nbStopperByAngleDictionary[pRotationY] > 0)
                    {
                        GetLastTile(pTileType, pRotationY);
                    }
                    break;
            }
        }

        /// <summary>
        /// Gives one tile back by raising its count and refreshing the button found by angle; the
        /// lookup needs a button for that angle, which GenerateTileHud made only for angles with a
        /// starting count above zero.
        /// </summary>
        private void Inventory_OnTileRemoved(TileType pTileType, float pRotationY)
        {
            switch (pTileType)
            {
                case TileType.ARROW :
                    nbArrowByAngleDictionary[pRotationY]++;
                    arrowTileHudDictionary[pRotationY].GetComponentInChildren<Text>().text = nbArrowByAngleDictionary[pRotationY].ToString();
                    break;
                case TileType.CONVEYOR :
                    nbConveyorByAngleDictionary[pRotationY]++;
                    conveyorTileHudDictionary[pRotationY].GetComponentInChildren<Text>().text = nbConveyorByAngleDictionary[pRotationY].ToString();
                    break;
                case TileType.SPLITTER :
                    nbSplitterByAngleDictionary[pRotationY]++;
                    splitterTileHudDictionary[pRotationY].GetComponentInChildren<Text>().text = nbSplitterByAngleDictionary[pRotationY].ToString();
                    break;
                case TileType.STOPPER :
                    nbStopperByAngleDictionary[pRotationY]++;
                    stopperTileHudDictionary[pRotationY].GetComponentInChildren<Text>().text = nbStopperByAngleDictionary[pRotationY].ToString();
                    break;
            }
        }

        /// <summary>
        /// The toggle being on means paused. After a loss the toggle is forced off and the pause
        /// flag is left alone; setting isOn raises this handler again, which takes the same branch
        /// and changes nothing more.
        /// </summary>
        private void PlayPauseToggle_OnValueChanged(bool isOn)
        {
            if (Ticker.PlayerLose)
            {
                playPauseToggle.isOn = false;
                return;
            }

            Ticker.OnPause = isOn;
        }

        private void Update()
        {
            // rotate tile canvas
            for (int i = 0; i < tileImageList.Count; i++)
            {
                // Each icon keeps its starting angle plus the camera's yaw, so the icons on the
                // panel turn with the view.
                tileImageList[i].rectTransform.rotation = Quaternion.Euler(0, 0, tileImageInitalRotationZList[i] + camera.transform.rotation.eulerAngles.y);
            }

            // destroying level, allows player to go to menu
            if (winLoseText == null)
            {
                Ticker.OnPause = true;
                OnQuit();
                Retry();
            }
        }

        /// <summary>
        /// The text is destroyed two seconds after it appears, and Update takes that as the signal
        /// to leave the level.
        /// </summary>
        private void LevelManager_OnWin()
        {
            winLoseText.SetActive(true);
            winLoseText.GetComponent<Text>().text = "YOU WIN !";
            Destroy(winLoseText, 2);
        }

        /// <summary>
        /// Unlike a win, the lose text stays until Retry hides it, and PlayerLose blocks tile
        /// picking and unpausing until then.
        /// </summary>
        private void Cube_OnGameOver()
        {
            Ticker.PlayerLose = true;
            winLoseText.SetActive(true);
            winLoseText.GetComponent<Text>().text = "YOU LOSE ...";
        }

        private void Retry()
        {
            // PlayerLose is cleared before the toggle is set, so the toggle handler doesn't force
            // the toggle off again.
            Ticker.PlayerLose = false;
            // Placed tiles are taken back only when retrying while paused with no cube present;
            // retrying during a run keeps them.
            if (playPauseToggle.isOn && cubeContainer.GetComponentsInChildren<Cube>().Length == 0)
            {
                inventory.Retry();
            }

            // When this changes the toggle's value, its handler sets the pause flag.
            playPauseToggle.isOn = true;

            if (winLoseText != null)
            {
                winLoseText.SetActive(false);
            }
            levelManager.Retry();
        }

        /// <summary>
        /// Opening the menu pauses the game by turning the toggle on.
        /// </summary>
        private void OpenPausePopin()
        {
            pausePopin.SetActive(true);
            if (!playPauseToggle.isOn)
            {
                playPauseToggle.isOn = true;
            }
        }

        /// <summary>
        /// Resuming unpauses only when cubes are in play; with none, the game stays paused.
        /// </summary>
        private void Resume()
        {
            pausePopin.SetActive(false);
            if (cubeContainer.GetComponentsInChildren<Cube>().Length > 0)
            {
                playPauseToggle.isOn = false;
            }
        }

        /// <summary>
        /// Nothing happens when no one listens to OnQuit; otherwise the level is reset before the
        /// listeners are told.
        /// </summary>
        private void Quit()
        {
            if (OnQuit != null)
            {
                Retry();
                OnQuit();
            }
        }

        /// <summary>
        /// The static events outlive this object, so they are unhooked here; only the menu and
        /// retry button listeners are cleared.
        /// </summary>
        private void OnDestroy()
        {
            LevelManager.OnWin -= LevelManager_OnWin;
            Cube.OnGameOver -= Cube_OnGameOver;
            Inventory.OnTilePlaced -= Inventory_OnTilePlaced;
            Inventory.OnTileRemoved -= Inventory_OnTileRemoved;

            menuButton.onClick.RemoveAllListeners();
            retryButton.onClick.RemoveAllListeners();
        }
    }
}
