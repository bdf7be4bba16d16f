/*
 * Lets the player set a preview tile on a block under the mouse and remove placed tiles by
 * clicking them, and reports each change through static events that the Hud uses to keep its
 * counts. GenerateTile creates the preview; Update moves it each frame and commits it on mouse
 * release, or deletes a clicked tile when there is no preview. All mouse handling stops while the
 * game runs, after a loss, or while any cube is in the container. The containers come from the Hud
 * through write-only properties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Com.BriroRex.Rush
{
    public class Inventory : MonoBehaviour
    {
        public static event Action<TileType, float> OnTilePlaced;
        public static event Action<TileType, float> OnTileRemoved;

        private GameObject cubeContainer;
        private GameObject playerContainer;

        [SerializeField] private GameObject arrowTilePrefab = default;
        [SerializeField] private GameObject conveyorTilePrefab = default;
        [SerializeField] private GameObject splitterTilePrefab = default;
        [SerializeField] private GameObject stopperTilePrefab = default;

        private GameObject currentTile;
        [SerializeField] LayerMask blockLayer = default;
        // ajout du layer tiles pour check si il y en a pas une au dessus de la cible
        [SerializeField] LayerMask playerTileLayer = default, tileLayer = default;

        private Camera camera;
        [SerializeField] private float raycastDistance = 100;

        /// <summary>
        /// Every committed tile, so Retry can give each one back.
        /// </summary>
        private List<GameObject> tilePlacedList = new List<GameObject>();


        // Properties
        public GameObject CubeContainer { set { cubeContainer = value; } }
        public GameObject PlayerContainer { set { playerContainer = value; } }


        // Start is called before the first frame update
        private void Start()
        {
            camera = Camera.main;
        }

        public void GenerateTile(TileType pTileType, float pRotationY)
        {
            // Only one preview exists at a time; picking another kind replaces it.
            if (currentTile != null)
            {
                Destroy(currentTile);
            }
            
            GameObject currentTilePrefab = null;

            switch (pTileType)
            {
                case TileType.ARROW : 
                    currentTilePrefab = arrowTilePrefab;             
                    break;
                case TileType.CONVEYOR :
                    currentTilePrefab = conveyorTilePrefab;
                    break;
                case TileType.SPLITTER :
                    currentTilePrefab = splitterTilePrefab;
                    break;
                case TileType.STOPPER :
                    currentTilePrefab = stopperTilePrefab;
                    break;
            }

            if (currentTilePrefab != null)
            {
                // The preview starts at the fixed position (200, 200, 200) until Update moves it
                // onto a block; an unknown type leaves no preview.
                currentTile = Instantiate(currentTilePrefab, new Vector3(200, 200, 200), Quaternion.Euler(0, pRotationY, 0), playerContainer.transform);
            }
        }

        private void Update()
        {
            if (Ticker.PlayerLose || !Ticker.OnPause || cubeContainer.GetComponentsInChildren<Cube>().Length > 0)
            {
                return;
            }

            // Create ray from Camera
            Ray ray = camera.ScreenPointToRay(Input.mousePosition);

            if (currentTile != null)
            {
                if (Physics.Raycast(ray, out RaycastHit hitBlockInfo, raycastDistance, blockLayer))
                {
                    currentTile.SetActive(true);

                    // Casts one unit upward from the hit block's centre; a tile there other than
                    // the preview blocks the spot, and the preview stays where it was.
                    if (Physics.Raycast(hitBlockInfo.transform.position, Vector3.up, out RaycastHit hitTileInfo, 1, tileLayer))
                    {
                        if (hitTileInfo.collider.gameObject != currentTile)
                        {
                            return;
                        }
                    }

                    // The 0.5 offset sets the tile on the block's top face.
                    currentTile.transform.position = hitBlockInfo.transform.position + new Vector3(0, 0.5f, 0);
                    TileType currentType = currentTile.GetComponent<Tile>().Type;
                    // Read from the tile's transform and rounded to the right angle, so the angle
                    // sent out matches the key the panel used.
                    float currentAngle = Tile.RightAngle(currentTile.transform.rotation.eulerAngles.y);

                    if (Input.GetMouseButtonUp(0))
                    {
                        // currentTile is cleared before the event because the Hud's handler may
                        // call GenerateTile again, which would otherwise destroy the tile just
                        // placed.
                        tilePlacedList.Add(currentTile);
                        currentTile = null;
                        if (OnTilePlaced != null)
                        {
                            OnTilePlaced(currentType, currentAngle);
                        }
                    }
                }
                else
                {
                    // Off any block the preview is hidden but kept.
                    currentTile.SetActive(false);
                }
            }
            else 
            {
                // hit object on TileLayer
                if (Physics.Raycast(ray, out RaycastHit hitTileInfo, raycastDistance, tileLayer))
                {
                    // Only the four placeable kinds can be deleted; other objects on the tile
                    // layer are ignored.
                    bool canBeDeleted = hitTileInfo.transform.tag == "Arrow" || hitTileInfo.transform.tag == "Conveyor" || hitTileInfo.transform.tag == "Splitter" || hitTileInfo.transform.tag == "Stopper";
                    // Removal happens on mouse press, while placement happens on release.
                    if (Input.GetMouseButtonDown(0) && canBeDeleted)
                    {
                        // The angle is rounded the same way as at placement, so the Hud finds the
                        // same count key.
                        OnTileRemoved(hitTileInfo.transform.GetComponent<Tile>().Type, Tile.RightAngle(hitTileInfo.transform.rotation.eulerAngles.y));
                        tilePlacedList.Remove(hitTileInfo.transform.gameObject);
                        Destroy(hitTileInfo.collider.gameObject);
                    }

                }
            }
        }
    
        public void Retry()
        {
            // remove each tile instance on inventory
            foreach (GameObject tileToRemove in tilePlacedList)
            {
                // Each placed tile is reported removed so the Hud gets its count back; the list is
                // cleared only after the loop, because removing items while iterating would throw.
                OnTileRemoved(tileToRemove.GetComponent<Tile>().Type, Tile.RightAngle(tileToRemove.transform.rotation.eulerAngles.y));
                Destroy(tileToRemove);
            }

            tilePlacedList.Clear();
        }
    }
}
