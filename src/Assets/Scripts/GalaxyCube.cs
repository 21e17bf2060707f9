using UnityEngine;
namespace QuaroNor.UI
{
    // A cube of GalaxyBackGround2: flies toward the ball at GameManager.bgCubeSpeed, and is put away for reuse once the ball has passed it
    public class GalaxyCube : MonoBehaviorHelper
    {
        void Update()
        {
            transform.Translate(Vector3.forward * -GameManager.bgCubeSpeed * Time.deltaTime);
            if (transform.position.z < player.transform.position.z)
            {
                gameObject.SetActive(false);
            }
        }
    }

}
