using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace QuaroNor.UI
{
    public class AvatarUIData
    {
        const string FACEBOOK_AVATAR_URL = "https://graph.facebook.com/{0}/picture?type=large";

        public string url;

        public static AvatarUIData fromUser(User user)
        {
            AvatarUIData data = new AvatarUIData();
            if (user.isFacebookUser())
            {
                data.url = string.Format(FACEBOOK_AVATAR_URL, user.providerUid);
            }
            return data;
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
