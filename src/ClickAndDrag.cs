/*
 * While the main camera's InputToEvent reports a drag, eases the locally owned object across the
 * XZ plane toward where it stood at drag start plus a scaled drag vector; when the drag ends the
 * anchor is reset.
 */
using UnityEngine;

public class ClickAndDrag : Photon.MonoBehaviour
{
    bool following = false;
    Vector3 positionOnPress;

    float factor = -0.1f;

    void Update()
    {
        if (!photonView.isMine)
        {
            return;
        }

        InputToEvent inputToEvent = Camera.main.GetComponent<InputToEvent>();

        if (inputToEvent == null)
        {
            return;
        }

        if (!following)
        {
            if (inputToEvent.Dragging)
            {
                // positionOnPress holds the object's position when the drag starts.
                positionOnPress = transform.position;
                following = true;
            }
            else
            {
                return;
            }
        }
        else if (inputToEvent.Dragging)
        {
            // With factor -0.1 the target is the press position plus a tenth of the drag, e.g. a
            // drag of (100, 50) targets an offset of (10, 0, 5).
            Vector3 target = positionOnPress - new Vector3(inputToEvent.DragVector.x, 0, inputToEvent.DragVector.y) * factor;
            transform.position = Vector3.Lerp(transform.position, target, Time.deltaTime * 0.5f);
        }
        else
        {
            // stop
            positionOnPress = Vector3.zero;
            following = false;
        }
    }
}
