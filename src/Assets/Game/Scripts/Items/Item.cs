using UnityEngine;

namespace QuaroNor.UI
{
    /// <summary>
    /// Base of the things on the platforms that the ball collects by touching them; they go then.
    /// </summary>
    public class Item : MonoBehaviour
    {
        const string BALL_NAME = "Sphere";

        void Awake()
        {
            if (GetComponent<Collider>() == null)
            {
                gameObject.AddComponent<SphereCollider>().isTrigger = true;
            }
        }

        void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.name.Equals(BALL_NAME))
            {
                onCollected(FindObjectOfType<GameManager>());
                Destroy(gameObject);
            }
        }

        protected virtual void onCollected(GameManager gameManager)
        {
        }
    }
}
