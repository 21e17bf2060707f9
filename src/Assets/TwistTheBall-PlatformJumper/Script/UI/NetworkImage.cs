using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace QuaroNor.UI
{
    public class AvatarUIData
    {
        public string url;

        // the user keeps no picture address of its sign-in account, so the placeholder stays
        public static AvatarUIData fromUser(User user)
        {
            return new AvatarUIData();
        }
    }

    // An Image that shows a downloaded picture, keeping its placeholder sprite until then
    public class NetworkImage : MonoBehaviour
    {
        public void load(AvatarUIData data)
        {
            if (!string.IsNullOrEmpty(data.url))
            {
                StartCoroutine(download(data.url));
            }
        }

        IEnumerator download(string url)
        {
            using (WWW www = new WWW(url))
            {
                yield return www;
                Texture2D texture = string.IsNullOrEmpty(www.error) ? www.texture : null;
                if (texture != null)
                {
                    GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                }
            }
        }
    }
}
