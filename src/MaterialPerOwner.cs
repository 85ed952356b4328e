/*
 * Whenever the PhotonView's owner ID differs from the one last applied, swaps in the material
 * PlayerVariables gives for that owner, so ownership changes recolor the object.
 */
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class MaterialPerOwner : Photon.MonoBehaviour
{
    /// <summary>
    /// Starts at 0, so an object whose owner ID is 0 keeps its original material.
    /// </summary>
    private int assignedColorForUserId;

    private Renderer m_Renderer;

    void Start()
    {
        this.m_Renderer = GetComponent<Renderer>();
    }

    void Update()
    {
        if (this.photonView.ownerId != this.assignedColorForUserId)
        {
            this.m_Renderer.material = PlayerVariables.GetMaterial(this.m_Renderer.material, this.photonView.ownerId);
            this.assignedColorForUserId = this.photonView.ownerId;
        }
    }
}
