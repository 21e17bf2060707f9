/*
 * A collectible egg that takes its material from the data passed to setData. When an object named
 * Sphere enters its trigger, it reports the egg to the GameManager, hides its first child and may
 * play its particles. It then destroys itself two seconds later.
 */
using UnityEngine;
using QuaroNor.UI;

namespace QuaroNor.EasterEgg
{
    public class ItemEasterEgg3D : Item
    {

        public MeshRenderer meshRenderer;

        private EasterEgg eggData;

        public void setData(EasterEgg eggData)
        {
            this.eggData = eggData;
            print("create egg: index = " + eggData.index );
            // The materials property returns an array, so slot 0 is replaced and the array
            // assigned back for the change to take effect.
            Material[] materials = meshRenderer.materials;
            materials[0] = Resources.Load<Material>("EggItems/materials/" + eggData.itemMaterialName);
            meshRenderer.materials = materials;
            print("materialName = " + eggData.itemMaterialName);
        }

        private void OnTriggerEnter(Collider other)
        {
            print("OnTriggerEnter: " + other.gameObject.name);
            if (other.gameObject.name.Equals("Sphere"))
            {
                print("onTrigger item egg 3d");
                GameObject.Find("GameManager").GetComponent<UI.GameManager>().onCollectEasterEgg(eggData);
                gameObject.transform.GetChild(0).gameObject.SetActive(false);
                if (GameManagerSetting.effectParticle)
                {
                    transform.GetChild(1).GetComponent<ParticleSystem>().Play();
                }
                Destroy(gameObject, 2f);
            }
        }
    }
}
