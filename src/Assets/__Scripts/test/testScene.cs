/*
 * A scene script for trying platform pieces by hand: it logs renderer sizes, places a combo holder
 * on the platform and lays out a row of demo rings.
 */
using UnityEngine;
using QuaroNor.UI;

public class testScene : MonoBehaviour
{
    [SerializeField]
    GameObject platformPrefab;
    public GameObject platform ;
    public GameObject comboHolderPrefab;
    public GameObject perfectPoint;
    public GameObject player;

    /// <summary>
    /// Used only by test(), where index i of both arrays describes the i-th ring: its rotation step
    /// in units of 45 degrees and its length along z.
    /// </summary>
    int[] rotation = new int[] { 0, 1, -1, 1, 1, 1, 1, 1, 1 };
    int[] size = new int[] { 3, 4, 4, 5, 6, 7, 8, 9, 10 };

    void Start()
    {
       // This local hides the size field; it holds the world-space bounds of the platform's first
       // grandchild.
       Vector3 size = platform.transform.GetChild(0).GetChild(0).GetComponent<Renderer>().bounds.size;
        Debug.LogError(size.x + "," + size.y + "," + size.z);

        GameObject platformClone = Instantiate(platformPrefab);
        Vector3 size2 =  platformClone.transform.GetChild(0).GetChild(0).GetComponent<Renderer>().bounds.size;
        Debug.LogError(size2.x + "," + size2.y + "," + size2.z);
    }

    public void testPerfectPoint()
    {
        Transform comboPosition = Instantiate(comboHolderPrefab, platform.transform, false).transform;
        Transform currentPartition = platform.transform.GetChild(0);
        float partitionThickness = currentPartition.GetChild(0).GetComponent<Renderer>().bounds.size.y;
        // The holder sits 0.01 above the top face of the first partition, found as its local y
        // plus half its thickness.
        Vector3 comboLocalPosition = new Vector3(0, currentPartition.localPosition.y + partitionThickness / 2 + 0.01f, 0);
        comboPosition.localPosition = comboLocalPosition;
        comboPosition.name = "ComboHolder";
        comboPosition.gameObject.SetActive(false);

        platform.GetComponent<AnimationCube>().DoPosition();
    }

    public void testParticle()
    {
    }

    public void test()
    {
        float position =  -1;
        float rot = 0;
        // i runs 0 to 8, matching the nine entries in each array.
        for (int i = 0; i <= 8; i++)
        {
            GameObject demoRing = Instantiate(platformPrefab);
            Transform tR = demoRing.transform;

            demoRing.transform.SetParent(transform, true);
            demoRing.SetActive(true);
            // Each ring is centred in its own span. With position -1 and size 3 the centre is z =
            // 0.5 and position becomes 2. The next ring, size 4, is centred at z = 4.
            demoRing.transform.position = new Vector3(0, 0, position + size[i] / 2f);
            Vector3 scale = demoRing.transform.GetChild(0).localScale;
            scale.z = size[i];
            demoRing.transform.GetChild(0).localScale = scale;
            position += size[i];

            demoRing.transform.GetChild(0).gameObject.SetActive(true);
            demoRing.transform.GetChild(0).GetChild(2).gameObject.SetActive(false);

            // The rotation adds up over the rings. The steps 0, 1, -1, 1, ... give z angles of 0,
            // 45, 0, 45, 90, 135 and so on up to 270.
            rot += rotation[i] * 45;
            demoRing.transform.eulerAngles = new Vector3(0, 0, rot);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
