/*
 * Level menu: each of three buttons instantiates its level prefab, points the camera's rotation at
 * the level's object tagged CameraTarget, and hides the menu. When the Hud raises OnQuit, the
 * camera target is cleared, the level destroyed and the menu shown again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Com.BriroRex.Rush
{
    public class LevelSelection : MonoBehaviour
    {
        [SerializeField] private Button level1Button = default;
        [SerializeField] private Button level2Button = default;
        [SerializeField] private Button level3Button = default;

        [SerializeField] private GameObject level1Prefab = default;
        [SerializeField] private GameObject level2Prefab = default;
        [SerializeField] private GameObject level3Prefab = default;
        private GameObject currentLevel;

        // Start is called before the first frame update
        private void Start()
        {
            level1Button.onClick.AddListener(delegate { OpenLevel(1); });
            level2Button.onClick.AddListener(delegate { OpenLevel(2); });
            level3Button.onClick.AddListener(delegate { OpenLevel(3); });

            // The subscription stays while the menu is hidden, since SetActive(false) doesn't
            // unhook it, so the menu still hears OnQuit during play.
            Hud.OnQuit += Hud_OnQuit;
        }

        private void OpenLevel(int pLevelIndex)
        {
            GameObject levelPrefab = null;

            switch (pLevelIndex)
            {
                case 1:
                    levelPrefab = level1Prefab;
                    break;
                case 2:
                    levelPrefab = level2Prefab;
                    break;
                case 3:
                    levelPrefab = level3Prefab;
                    break;
            }

            // Any index other than 1 to 3 opens nothing.
            if (levelPrefab == null)
            {
                return;
            }

            currentLevel = Instantiate(levelPrefab);

            Transform target = null;
            // If several children carry the tag, the last one found wins; with none, the camera
            // gets a null target.
            foreach(Transform child in currentLevel.GetComponentsInChildren<Transform>())
            {
                if (child.tag == "CameraTarget")
                {
                    target = child;
                }
            }
            Camera.main.GetComponent<CameraRotation>().Target = target;

            gameObject.SetActive(false);
        }

        private void Hud_OnQuit()
        {
            Camera.main.GetComponent<CameraRotation>().Target = null;

            Destroy(currentLevel);
            currentLevel = null;
            gameObject.SetActive(true);
        }

        private void OnDestroy()
        {
            Hud.OnQuit -= Hud_OnQuit;
        }
    }
}
