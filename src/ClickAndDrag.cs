using UnityEngine;

public class ClickAndDrag : Photon.MonoBehaviour
{
    bool following = false;
    Vector3 camOnPress;

    float factor = -0.1f;

    void Update()
    {
        // Only the owner moves the object; other clients get its position over the network.
        if (!photonView.isMine)
        {
            return;
        }

        InputToEvent etoc = Camera.main.GetComponent<InputToEvent>();

        if (etoc == null)
        {
            return;
        }

        if (!following)
        {
            if (etoc.Dragging)
            {
                // camOnPress holds the object's position when the drag starts.
                camOnPress = transform.position;
                following = true;
            }
            else
            {
                return;
            }
        }
        else if (etoc.Dragging)
        {
            // A negative factor makes the target start + drag * 0.1, with drag y on world z.
            // Example: drag (100, 50) gives start + (10, 0, 5).
            Vector3 p2 = camOnPress - new Vector3(etoc.DragVector.x, 0, etoc.DragVector.y) * factor;
            // The object eases toward the target each frame instead of jumping.
            transform.position = Vector3.Lerp(transform.position, p2, Time.deltaTime * 0.5f);
        }
        else
        {
            // stop
            camOnPress = Vector3.zero;
            following = false;
        }
    }
}
