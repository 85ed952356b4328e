/*
 * Deactivates its own GameObject when it receives an OnClick message.
 */
using UnityEngine;

public class OnClickDisableObj : MonoBehaviour
{
    void OnClick()
    {
        this.gameObject.SetActive(false);
    }
}
