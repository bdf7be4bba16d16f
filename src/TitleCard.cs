/*
 * Title screen that removes itself on the first left mouse press, destroying its own object in
 * that same frame.
 */
using UnityEngine;

namespace Com.BriroRex.Rush
{
    public class TitleCard : MonoBehaviour
    {
        private bool destroying;

        // Update is called once per frame
        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                destroying = true;
            }

            if (destroying)
            {
                Destroy(gameObject);
            }
        }
    }
}
