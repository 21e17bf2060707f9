using QuaroNor.EasterEgg;
using UnityEngine;

namespace QuaroNor.UI
{
    /// <summary>
    /// Beside GameManager: puts the items on the ball's path on a platform.
    /// </summary>
    public class ItemManager : MonoBehaviour
    {
        /// <param name="fixedPosY">the item's place along the platform (local z)</param>
        public void addNewItemCheckPoint(GameObject platform, int noteIndex, float fixedPosY)
        {
            addItem<ItemCheckPoint>(platform, fixedPosY).noteIndex = noteIndex;
        }

        public void addNewItemDiamond(GameObject platform)
        {
            addItem<ItemDiamond>(platform, 0f);
        }

        public void createNewItemEasterEgg(GameObject platform)
        {
            ItemEasterEgg3D egg = addItem<ItemEasterEgg3D>(platform, 0f);
            egg.meshRenderer = new GameObject("Egg", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            egg.meshRenderer.transform.SetParent(egg.transform, false);
            egg.meshRenderer.materials = new Material[1];
            new GameObject("Effect", typeof(ParticleSystem)).transform.SetParent(egg.transform, false);
            egg.setData(EasterEggDirector.findUncollectedEgg());
        }

        /// <summary>On the platform, where the ball rolls (Player.rollingPosY below the axis).</summary>
        T addItem<T>(GameObject platform, float posZ) where T : Item
        {
            GameObject item = new GameObject(typeof(T).Name, typeof(T));
            item.transform.SetParent(platform.transform, false);
            item.transform.localPosition = new Vector3(0f, Player.rollingPosY, posZ);
            return item.GetComponent<T>();
        }
    }
}
