/*
 * Fills the space around the player's path with thin flying cubes from a reusable pool, only when
 * the star-fly effect setting is on. A coroutine keeps the number of active cubes just above
 * GameManager.bgCubeNumber, placing each new cube 20 to 59 units ahead of PlayerParent on z.
 * onRestart deactivates them all so they are handed out again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace QuaroNor.UI
{
    public class GalaxyBackGround2 : MonoBehaviour
    {
        [SerializeField]
        GameObject platformPrefab = null;
        [SerializeField]
        GameObject PlayerParent = null;
        List<GameObject> listCube = new List<GameObject>();
        // Use this for initialization
        void Start()
        {
            if (GameManagerSetting.effectStarFly)
            {
                StartCoroutine(CoroutSpawnCube());
            }

        }

        // Update is called once per frame
        void Update()
        {

        }

        IEnumerator CoroutSpawnCube()
        {
            while (true)
            {
                // No yield follows SpawnCube, so cubes spawn within one frame until the active
                // count exceeds the limit, e.g. 11 with bgCubeNumber 10; after that the count is
                // polled every 0.5 s.
                while (listCube.FindAll(o => o.activeInHierarchy == true).Count > GameManager.bgCubeNumber)
                {
                    yield return new WaitForSeconds(0.5f);
                }
                SpawnCube();
            }
        }

        public Transform SpawnCube()
        {
            Transform cubeTransform = GetPooledCube();

            float rangePosX = Random.Range(-10f, 10f);
            float rangePosY = Random.Range(-10f, 10f);

            // Points inside the central 10 by 10 square are pushed 5 further from zero on both
            // axes, e.g. (2, -3) becomes (7, -8), leaving the middle free around the path.
            if (rangePosX >= -5 && rangePosX <= 5 && rangePosY >= -5 && rangePosY <= 5)
            {
                rangePosY += rangePosY < 0 ? -5 : 5;
                rangePosX += rangePosX < 0 ? -5 : 5;
            }
            cubeTransform.position = new Vector3(rangePosX, rangePosY,
            PlayerParent.transform.position.z + Random.Range(20, 60));

            // A thin cross-section that is longer along z, so each cube reads as a streak.
            cubeTransform.localScale = new Vector3(Random.Range(0.03f, 0.08f), Random.Range(0.03f, 0.08f), Random.Range(0.2f, 0.6f));
            return cubeTransform;
        }

        public void onRestart()
        {
            for (int i = 0; i < listCube.Count; i++)
            {
                listCube[i].SetActive(false);
            }
        }

        Transform GetPooledCube()
        {
            // Reuses the first inactive cube; a new one is created only when none is free,
            // parented under the scene object named BgCubeGroup while keeping its world position,
            // and it stays in listCube from then on.
            GameObject cube = listCube.Find(o => o.activeInHierarchy == false);
            if (cube == null)
            {
                GameObject newCube = Instantiate(platformPrefab);
                Transform trans = newCube.transform;
                trans.SetParent(GameObject.Find("BgCubeGroup").transform, true);
                newCube.SetActive(false);
                listCube.Add(newCube);
                cube = newCube;
            }
            cube.SetActive(true);
            cube.name = "bgCube";
            return cube.transform;
        }
    }

}
