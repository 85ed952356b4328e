/*
 * Every three seconds, while AddAmmo.drops is below 25, picks a random spawn point, shifts it by
 * an integer offset of -1 or 0 on X and Z, and spawns a random pickup prefab there. It spawns only
 * if that spot is over 40 units from the local player, and DropObject keeps the shared counter in
 * step.
 */
using UnityEngine;

public class AddAmmo : MonoBehaviour
{
    float _t = 0;

    public static int drops = 0;

    public GameObject[] dropObj;
    public Transform[] points;

    void Start()
    {
        for (int i = 0; i < points.Length; i++)
        {            
            points[i] = GameObject.Find("ammoPack ("+i.ToString()+")").transform;           
        }
    }



    void Update()
    {
        _t += Time.deltaTime;
        if (_t > 3)
        {
            _t = 0;

            if (drops < 25)
            {
                Vector3 newPos = points[Random.Range(0, points.Length)].position + new Vector3(Random.Range(-1, 1), 0, Random.Range(-1, 1));

                if (Check(newPos))
                {
                    Instantiate(dropObj[Random.Range(0, dropObj.Length)], newPos, Quaternion.Euler(270, 0, 0));
                }
            }
        }
    }


    bool Check(Vector3 newPos)
    {
        if (Vector3.Distance(newPos, PhotonPController.Instance.transform.position) > 40)
        {
            return true;
        }

        return false;
    }

}
