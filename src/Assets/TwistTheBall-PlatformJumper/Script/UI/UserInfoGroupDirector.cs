/*
 * Fills the user panel from User.main on Start: it sets the name text, shrinks it to fit and loads
 * the avatar. Call updateUI again after user data changes.
 */
using QuaroNor;
using UnityEngine;
using UnityEngine.UI;

namespace QuaroNor.UI
{
    public class UserInfoGroupDirector : MonoBehaviour
    {
        public NetworkImage avatarImage;
        public TextShrinkDirector displayNameDirector;

        // Use this for initialization
        void Start()
        {
            updateUI();
        }

        public void updateUI()
        {
            displayNameDirector.GetComponent<Text>().text = User.main.displayName;
            displayNameDirector.shrink();
            avatarImage.load(AvatarUIData.fromUser(User.main));
        }
    }
}
